/*
 * Stores serialized in and out animation names plus a speed, and turns them into a working
 * ParallelAnimatedTransition when Create is called.
 */
using UnityEngine;

namespace Core
{
	public class ParallelAnimatedTransitionDefinition : TransitionDefinition
	{
		[SerializeField]
		private string inAnimationName;
		[SerializeField]
		private string outAnimationName;
		[SerializeField]
		private float speed = 1;

		public ParallelAnimatedTransitionDefinition()
		{
		}

		#region implemented abstract members of TransitionDefinition

		public override Transition Create()
		{
			// Each call adds a new component to this GameObject, so repeated calls stack several.
			ParallelAnimatedTransition result = gameObject.AddComponent<ParallelAnimatedTransition>();
			result.Initialize(inAnimationName, outAnimationName, speed);
			return result;
		}

		#endregion
	}
}
