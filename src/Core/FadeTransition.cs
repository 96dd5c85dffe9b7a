/*
 * Runs a screen change behind a full overlay: it fades the overlay's alpha from 0 to 1, swaps the
 * screens while covered, then fades back to 0 and hides the overlay. Each fade is an iTween value
 * tween that calls SetAlpha and Continue on this object by name, and Begin polls isFading, which
 * Continue clears.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
	/// <summary>
	/// Concrete Transition related with a fade transition from one screen to the other.
	/// </summary>
	public class FadeTransition : Transition
	{
		private GameObject overlay;
		private float duration;
		private bool isFading;

		public void Initialize(GameObject overlay, float duration)
		{
			this.overlay = overlay;
			this.duration = duration;
		}

		public override IEnumerator Begin(Screen from, Screen to)
		{
			overlay.SetActive(true);

			// With no previous screen, fading to opaque is skipped; the fade back below starts by
			// setting alpha to 1.
			if (from != null)
			{
				isFading = true;
				Fade(0f, 1f);
				while (isFading)
				{
					yield return null;
				}

				from.gameObject.SetActive(false);
			}

			yield return null;
			ScreenManager.Instance.SetCurrentScreen(to);
			to.gameObject.SetActive(true);
			yield return null;

			isFading = true;
			Fade(1f, 0f);
			while (isFading)
			{
				yield return null;
			}

			overlay.SetActive(false);
		}

		private void Fade(float from, float to)
		{
			SetAlpha(from);

			iTween.ValueTo(
				overlay,
				iTween.Hash(
					"from", from,
					"to", to,
					"time", duration,
					"onUpdate", "SetAlpha",
					"onUpdateTarget", gameObject,
					"onComplete", "Continue",
					"onCompleteTarget", gameObject
				)
			);
		}

		private void SetAlpha(float value)
		{
			RawImage image = overlay.GetComponent<RawImage>();
			Color color = image.color;
			color.a = value;
			image.color = color;
		}

		private void Continue()
		{
			isFading = false;
		}
	}
}
