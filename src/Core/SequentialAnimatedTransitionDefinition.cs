using UnityEngine;

namespace Core
{
	/// <summary>
	/// Concrete TransitionDefinition for the SequentialAnimatedTransition.
	/// </summary>
	public class SequentialAnimatedTransitionDefinition : TransitionDefinition
	{
		/// <summary>
		/// Name of the animation to play once the screen is displayed.
		/// </summary>
		[SerializeField]
		private string inAnimationName;

		/// <summary>
		/// Name of the animation to play on the previous screen, once the screen is about to leave the screen.
		/// </summary>
		[SerializeField]
		private string outAnimationName;

		/// <summary>
		/// Defines a fade overlay during the transition.
		/// </summary>
		[SerializeField]
		private FadeOverlay fadeOverlay;

		/// <summary>
		/// Extra delay between screens transition.
		/// </summary>
		[SerializeField]
		private float extraDelay;

		/// <summary>
		/// Each call adds a new component; ScreenManager destroys it after the transition ends.
		/// </summary>
		public override Transition Create()
		{
			SequentialAnimatedTransition sequentialAnimatedTransition = gameObject.AddComponent<SequentialAnimatedTransition>();

			sequentialAnimatedTransition.Initialize(inAnimationName, outAnimationName, fadeOverlay, extraDelay);

			return sequentialAnimatedTransition;
		}
	}
}
