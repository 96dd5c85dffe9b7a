/*
 * Changes screens in two steps: the old screen plays its out clip to the end and is disabled, then
 * after a frame and extraDelay seconds the stack is updated and the new screen is enabled at alpha
 * 0. Once it stops delaying, it becomes visible and plays its in clip, with the optional fade
 * overlay fading out and in around the swap.
 */
using System.Collections;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Transition class that transit in 2 steps: first the out screen, than the in screen (sequential).
	/// </summary>
	public class SequentialAnimatedTransition : Transition
	{
		private string inAnimationName;
		private string outAnimationName;
		private FadeOverlay fadeOverlay;
		private float extraDelay;
		private Animation currentAnimation;

		public void Initialize(string inAnimationName, string outAnimationName, FadeOverlay fadeOverlay, float extraDelay)
		{
			this.inAnimationName = inAnimationName;
			this.outAnimationName = outAnimationName;
			this.fadeOverlay = fadeOverlay;
			this.extraDelay = extraDelay;
		}

		public override IEnumerator Begin(Screen from, Screen to)
		{
			if (fadeOverlay != null) fadeOverlay.gameObject.SetActive(true);

			if (from != null)
			{
				if (fadeOverlay != null) fadeOverlay.FadeOut();
				// An empty out name skips the clip, so the old screen is disabled at once.
				if (!string.IsNullOrEmpty(outAnimationName)) yield return Animate(from, outAnimationName);
				from.BeforeDisable();
				from.gameObject.SetActive(false);
			}
			yield return null;

			yield return new WaitForSeconds(extraDelay);

			ScreenManager.Instance.SetCurrentScreen(to);
			to.gameObject.SetActive(true);
			to.GetComponent<CanvasGroup>().alpha = 0;
			to.AfterEnable();

			yield return null;

			while (to.DelayTransition())
			{
				yield return null;
			}

			to.GetComponent<CanvasGroup>().alpha = 1;

			if (fadeOverlay != null) fadeOverlay.FadeIn();
			if (!string.IsNullOrEmpty(inAnimationName)) yield return Animate(to, inAnimationName);

			if (fadeOverlay != null) fadeOverlay.gameObject.SetActive(false);
		}

		private IEnumerator Animate(Screen screen, string name)
		{
			currentAnimation = screen.GetComponent<Animation>();
			currentAnimation.Play(name);

			// Waits until every clip on the screen's Animation has stopped.
			while (currentAnimation.isPlaying)
			{
				yield return null;
			}
		}
	}
}
