using System.Collections;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Base class for all transitions; subclasses must activate the target screen and call
	/// SetCurrentScreen exactly once.
	/// </summary>
	public abstract class Transition : MonoBehaviour
	{
		/// <summary>
		/// This is where the magic happens: derive from Transition than implement this Begin method to have your own e.g. animations.
		/// </summary>
		public abstract IEnumerator Begin(Screen from, Screen to);
	}
}
