/*
 * Plays the outgoing screen's out clip and the incoming screen's in clip at once, at a shared
 * speed. The incoming screen is activated invisible and drawn last, and it stays hidden while it
 * asks to delay. The old screen is disabled only once the new screen's clip stops.
 */
using System.Collections;
using UnityEngine;

namespace Core
{
	public class ParallelAnimatedTransition : Transition
	{
		private string inAnimationName;
		private string outAnimationName;
		private float speed;
		private Animation currentAnimation;

		public void Initialize(string inAnimationName, string outAnimationName, float speed = 1.0f)
		{
			this.inAnimationName = inAnimationName;
			this.outAnimationName = outAnimationName;
			this.speed = speed;
		}

		public override IEnumerator Begin(Screen from, Screen to)
		{
			yield return null;

			to.gameObject.SetActive(true);
			to.GetComponent<CanvasGroup>().alpha = 0;
			to.transform.SetAsLastSibling();
			ScreenManager.Instance.SetCurrentScreen(to);

			yield return null;

			while (to.DelayTransition())
			{
				yield return null;
			}

			to.GetComponent<CanvasGroup>().alpha = 1;

			if (from != null)
			{
				Animate(from, outAnimationName);
				Animate(to, inAnimationName);
				
				while(to.GetComponent<Animation>().isPlaying)
				{
					yield return null;
				}
			}

			if (from != null)
			{
				from.BeforeDisable();
				from.gameObject.SetActive(false);
			}
		}

		private void Animate(Screen screen, string name)
		{
			Animation animation = screen.GetComponent<Animation>();
			// Speed scales clip playback, so a speed of 2 plays the clip in half its length.
			animation[name].speed = speed;
			animation.Play(name);
		}
	}
}
