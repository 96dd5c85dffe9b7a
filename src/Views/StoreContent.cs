/*
 * Plays one zoom-and-fade animation forward to show and in reverse to hide. An input blocker stays
 * active for the whole run, and after a hide finishes the given callback is invoked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Views
{
	public class StoreContent : MonoBehaviour
	{
		const string fadeAnimationName = "Zoom with fade";

		[SerializeField]
		GameObject removeAdsSection;
		[SerializeField]
		GameObject freeLivesLabel;
		[SerializeField]
		GameObject smsButton;
		[SerializeField]
		Animation anim;
		[SerializeField]
		AnimationState fade;
		[SerializeField]
		GameObject inputBlocker;

		public GameObject RemoveAdsSection
		{
			get
			{
				return removeAdsSection;
			}
		}

		public GameObject FreeLivesLabel
		{
			get
			{
				return freeLivesLabel;
			}
		}

		public void Awake()
		{
			fade = anim[fadeAnimationName];
			// Because && binds before ||, the SMS button shows on devices that are neither iPad
			// nor iPod touch, or whenever the debug toggle is on.
			smsButton.SetActive(!Core.Util.IsIPad() && !Core.Util.IsIPodTouch() || Models.DebugToggles.Instance.useTextShareOnIPads);
		}

		public void DoShowAnimation()
		{
			inputBlocker.SetActive(true);
			fade.speed = 1.0f;
			fade.time = 0;
			// Starting at time 0 with zero alpha keeps the panel invisible until the animation
			// plays on the next frame.
			GetComponent<CanvasGroup>().alpha = 0;
			Core.Util.DoNextFrame(this, () =>
			{
				anim.Play(fadeAnimationName);
				StartCoroutine(EnableInputWhenAnimationEnds());
			});
		}

		IEnumerator EnableInputWhenAnimationEnds()
		{
			while (anim.IsPlaying(fadeAnimationName))
			{
				yield return null;
			}
			inputBlocker.SetActive(false);
		}

		public void DoHideAnimation(Action callback)
		{
			inputBlocker.SetActive(true);
			fade.speed = -1;
			// A time of zero is moved to the clip's end, so reverse playback runs the whole fade
			// instead of ending at once.
			if (fade.time == 0)
			{
				fade.time = fade.length;
			}
			anim.Play(fadeAnimationName);
			StartCoroutine(CallWhenAnimationEnds(callback));
		}

		IEnumerator CallWhenAnimationEnds(Action callback)
		{
			while (anim.IsPlaying(fadeAnimationName))
			{
				yield return null;
			}
			inputBlocker.SetActive(false);
			callback();
		}
	}
}
