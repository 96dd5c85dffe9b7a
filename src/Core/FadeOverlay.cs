using UnityEngine;

namespace Core
{
	/// <summary>
	/// Script that goes on top of screens that need a fade in-out.
	/// </summary>
	public class FadeOverlay : MonoBehaviour
	{
		/// <summary>
		/// Must match the clip names in the anim component exactly.
		/// </summary>
		private const string fadeInAnimationName = "Fade in";
		private const string fadeOutAnimationName = "Fade out";

		[SerializeField]
		private Animation anim;
		
		public void FadeIn()
		{
			Play(fadeInAnimationName);
		}

		public void FadeOut()
		{
			Play(fadeOutAnimationName);
		}

		/// <summary>
		/// Activates the object first so the animation can play even if it was hidden.
		/// </summary>
		private void Play(string name)
		{
			gameObject.SetActive(true);
			StopAllCoroutines();

			anim.Play(name);
		}
	}
}
