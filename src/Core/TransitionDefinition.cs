using UnityEngine;

namespace Core
{
	/// <summary>
	/// Contains information to define how to create a Transition
	/// Derive from this class and have the info on how to create your different transitions.
	/// </summary>
	public abstract class TransitionDefinition : MonoBehaviour
	{
		/// <summary>
		/// Returns a new component each time; the manager destroys it after use.
		/// </summary>
		public abstract Transition Create();
	}
}
