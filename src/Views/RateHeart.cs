/*
 * Turns the heart object on a rate popup on or off.
 */
using Core;
using TapjoyUnity;
using UnityEngine;

namespace Views
{
	public class RateHeart : MonoBehaviour
	{
		[SerializeField]
		private GameObject heart;

		public void Enable(bool value)
		{
			heart.SetActive(value);
		}
	}
}
