using UnityEngine;

namespace Core
{
	/// <summary>
	/// Derive from this class to create different screens.
	/// The ScreenManager will instantiate and use all the available Screens.
	/// </summary>
	public class Screen : MonoBehaviour
	{
		/// <summary>
		/// Null means GoBackRequested pops with no explicit transition, so the manager's default
		/// transition is used.
		/// </summary>
		[SerializeField]
		private TransitionDefinition transitionBack; // The screen attached to this can define a custom transition to going BACK to the previous screen.

		/// <summary>
		/// Implement this method to have your Screen do something whenever it is brought into view (during a transition).
		/// This method is called when the transition is JUST ABOUT TO START, but has not finished yet.
		/// </summary>
		public virtual void AfterEnable() {}

		/// <summary>
		/// Implement this method to have your Screen do something whenever it is about to sent out of the screen while a transition is about to happen.
		/// This method is called when the transition is JUST ABOUT TO END (will be disabled), but has not finished yet.
		/// </summary>
		public virtual void BeforeDisable() {}

		/// <summary>
		/// Implement this to do something special that needs to take place while you cannot go back, usually when there is no previous screen.
		/// </summary>
		public virtual bool CanGoBack()
		{
			// Returns false unless overridden.
			return false;
		}

		/// <summary>
		/// Implement this to do something special that needs to take place while you are going back, usually when there is no previous screen.
		/// </summary>
		public virtual TransitionDefinition TransitionBack()
		{
			// May be null; callers must check before calling Create on it.
			return transitionBack;
		}

		/// <summary>
		/// This method is called when the user tries to go back on a screen. Each child screen should override this to implement the custom functionality when going back.
		/// This method has to make sure the called transition is the custom back transition of the screen to support this functionality.
		/// </summary>
		public virtual void GoBackRequested()
		{
			// Throws when this is the only screen on the stack, since Pop requires at least two.
			ScreenManager.Instance.Pop(transitionBack != null ? transitionBack.Create() : null);
		}

		/// <summary>
		/// This method is called when the transition starts before screen is shown.
		/// </summary>
		public virtual void TransitionOutStarted() {}

		/// <summary>
		/// This method is called when the transition into this screen has ended.
		/// </summary>
		public virtual void TransitionInEnded() {}

		/// <summary>
		/// While this returns true, the transition into this screen waits before showing it.
		/// </summary>
		public virtual bool DelayTransition()
		{
			// Polled once per frame by the animated transitions, so returning true forever stalls
			// the transition and keeps the manager locked.
			return false;
		}
	}
}
