/*
 * Each Create call adds a fresh FadeTransition component to this object, set up with the overlay
 * and fade time; ScreenManager destroys it after its run.
 */
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Concrete TransitionDefinition for the FadeTransition.
	/// </summary>
	public class FadeTransitionDefinition : TransitionDefinition
	{
		[SerializeField]
		private GameObject overlay;

		[SerializeField]
		private float time;

		public override Transition Create()
		{
			FadeTransition fadeTransition = gameObject.AddComponent<FadeTransition>();

			fadeTransition.Initialize(overlay, time);

			return fadeTransition;
		}
	}
}
