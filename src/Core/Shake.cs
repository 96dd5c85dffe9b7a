using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Provides a shake effect that we can add to any content to add more juiciness to the game, such as
	/// when an action is taking place like cheering for a new leader, or spinning a slotmachine.
	/// </summary>
	public class Shake : MonoBehaviour
	{
		[SerializeField]
		private float strength = 20;

		[SerializeField]
		private float falloff = 2;

		private bool isRunning;
		private Vector3 startPosition;

		/// <summary>
		/// Starts the Coroutine which does all the work
		/// </summary>
		public IEnumerator Run(Action callback = null)
		{
			if(isRunning)
			{
				// Restores the first shake's start position before a new shake records its own.
				Stop();
			}

			isRunning = true;
			startPosition = transform.localPosition;
			Vector3 pos = transform.localPosition;
			float currentStrength = strength;

			// Runs for ceil(strength / falloff) frames; the defaults 20 and 2 give 10 frames, and
			// a falloff of zero or less never ends.
			while (currentStrength > 0)
			{
				float offsetX = UnityEngine.Random.Range(-currentStrength / 2, currentStrength / 2);
				float offsetY = UnityEngine.Random.Range(-currentStrength / 2, currentStrength / 2);

				transform.localPosition = new Vector3(pos.x + offsetX, pos.y + offsetY, pos.z);
				currentStrength -= falloff;
				yield return null;
			}

			// Back to where the shake started, so the next shake does not start from an offset.
			transform.localPosition = startPosition;
			isRunning = false;

			if(callback != null)
			{
				callback();
			}
		}

		public void Stop()
		{
			if (isRunning)
			{
				// Also stops any other coroutines on this component.
				StopAllCoroutines();
				transform.localPosition = startPosition;
			}
		}
	}
}
