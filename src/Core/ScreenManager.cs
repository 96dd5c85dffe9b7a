using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// It's the ScreenManager that creates and keeps track of the different Screens in a flow fashion, like going from one screen to the next and back.
	/// </summary>
	public class ScreenManager : Singleton<ScreenManager>
	{
		/// <summary>
		/// Screens are defined here; every screen the ScreenManager can show has to be in this list.
		/// </summary>
		[SerializeField]
		private List<Screen> screens;

		/// <summary>
		/// Screen that is shown when the application starts.
		/// </summary>
		[SerializeField]
		private Screen startScreen;

		/// <summary>
		/// We can define what the transition will be when going from one screen into another, and go back from into the previous one.
		/// We can define the most common transition that we'll use in a project and just attach it here, into the TransitionDefinition property.
		/// </summary>
		[SerializeField]
		private TransitionDefinition defaultTransition;

		/// <summary>
		/// If we just want the very first screen that is being brought into view to have a transition too, just select this to true.
		/// By default the first screen doesn't bring any transition when transitioning into the screen, because it comes from nothing.
		/// </summary>
		[SerializeField]
		private bool doTransitionOnFirstScreen;

		/// <summary>
		/// Optionally define an overlay GameObject to block user interaction while a Screen transition is happening.
		/// </summary>
		[SerializeField]
		private GameObject modalOverlay;

		/// <summary>
		/// Top of the stack is the last element; index Count - 1 is the current screen.
		/// </summary>
		private List<Screen> screenStack;
		private bool isTransitioning;
		/// <summary>
		/// Holds "push" or "pop" from Set until SetCurrentScreen consumes it and resets it to
		/// empty.
		/// </summary>
		private string action;
		/// <summary>
		/// Null here means a pop clears the whole stack.
		/// </summary>
		private Screen targetPopScreen;
		private Screen screenToAddAfterPopTo;

		/// <summary>
		/// Raised before every stack change, including the first push from Restart.
		/// </summary>
		public delegate void OnAboutToChange();

		public event OnAboutToChange onAboutToChange;

		/// <summary>
		/// Automatically starts the game inside the class itself, and begins the flow at the defined "startScreen"
		/// </summary>
		public void Start()
		{
			screenStack = new List<Screen>();

			// Start creates the stack before Restart, so Restart must not be called earlier.
			Restart();
		}

		/// <summary>
		/// Call this method to clear the screen stack and restart it using the startScreen.
		/// </summary>
		public void Restart(Transition transition = null)
		{
			HideAll();
			// With the stack empty and doTransitionOnFirstScreen false, this push happens
			// instantly.
			screenStack.Clear();
			Push(startScreen, transition);
		}

		/// <summary>
		/// Call this method to push a new screen into the stack, transit into it, and have it in the stack so we can pop back into it..
		/// </summary>
		public void Push(Screen screen, Transition transition = null)
		{
			Set(screen, "push", transition);
		}

		/// <summary>
		/// Call this method to remove the current screen, transit back into the previous one, and remove the old one from the stack.
		/// </summary>
		public void Pop(Transition transition = null)
		{
			if (!HasPreviousScreens())
			{
				throw new System.Exception("There are no previous screens.");
			}

			// Refused before the pop target is written, so a running change keeps its own targets.
			RefuseWhileTransitioning(screenStack[screenStack.Count - 2]);
			// Index Count - 2 is the screen right below the current one; with 3 screens that is
			// index 1.
			targetPopScreen = screenStack[screenStack.Count - 2];

			Set(targetPopScreen, "pop", transition);
		}

		/// <summary>
		/// Call this method to remove N amount of screens, transit back into the previous N'th one, and remove the old ones from the stack.
		/// </summary>
		public void Pop(int amount, Transition transition = null)
		{
			// The target must stay on the stack: with 3 screens, amount may be at most 2, which
			// lands on index 0.
			if (screenStack.Count <= amount)
			{
				throw new System.Exception("There are not enough previous screens.");
			}

			RefuseWhileTransitioning(screenStack[screenStack.Count - 1 - amount]);
			targetPopScreen = screenStack[screenStack.Count - 1 - amount];

			Set(targetPopScreen, "pop", transition);
		}

		/// <summary>
		/// Call this method to remove everything up to the targetScreen, use the targetScreen's transition, and remove the old ones from the stack.
		/// </summary>
		public void PopTo(Screen screen, Transition transition = null)
		{
			// A null screen is allowed even with one screen, and then empties the stack.
			if (!HasPreviousScreens() && screen != null)
			{
				throw new System.Exception("There are no previous screens.");
			}

			RefuseWhileTransitioning(screen);
			targetPopScreen = screen;

			Set(targetPopScreen, "pop", transition);
		}

		/// <summary>
		/// Call this method to remove the current screen that's in a stack order down to a targetScret,
		/// and immediately add a new screen to the stack and transit into that directly.
		/// </summary>
		/// <param name="targetScreen">Target screen.</param>
		/// <param name="newScreen">New screen.</param>
		/// <param name="transition">Transition.</param>
		public void PopToAndPush(Screen targetScreen, Screen newScreen, Transition transition = null)
		{
			if (!HasPreviousScreens() && targetScreen != null)
			{
				throw new System.Exception("There are no previous screens.");
			}

			RefuseWhileTransitioning(newScreen);
			targetPopScreen = targetScreen;
			screenToAddAfterPopTo = newScreen;

			// The new screen is shown while the stack is cut down to targetScreen and newScreen is
			// then appended.
			Set(newScreen, "pop", transition);
		}

		/// <summary>
		/// Call this method to remove all the screens in the stack, and add a new screen into the stack and transit into that directly.
		/// </summary>
		/// <param name="newScreen">New screen.</param>
		/// <param name="transition">Transition.</param>
		public void PopAllAndPush(Screen newScreen, Transition transition = null)
		{
			// A null target removes every screen before the new one is added.
			PopToAndPush(null, newScreen, transition);
		}

		/// <summary>
		/// Call this method to remove the current screen and add a new screen, but don't go to the previous one,
		/// instead transition directly from current/removed screen to the new screen being added.
		/// </summary>
		/// <param name="newScreen">New screen.</param>
		/// <param name="transition">Transition.</param>
		public void ReplaceWith(Screen newScreen, Transition transition = null)
		{
			if (!HasPreviousScreens())
			{
				throw new System.Exception("There are no previous screens.");
			}

			// Pops only the current screen, so the new screen takes its place on top.
			PopToAndPush(screenStack[screenStack.Count - 2], newScreen, transition);
		}

		/// <summary>
		/// Determines whether the specified screen is in the stack
		/// </summary>
		public bool IsInStack(Screen screen)
		{
			return screenStack.Contains(screen);
		}

		/// <summary>
		/// Determines whether the stack has more than 1 screens
		/// </summary>
		public bool HasPreviousScreens()
		{
			return screenStack.Count > 1;
		}

		/// <summary>
		/// Determines whether the stack has any screens in it
		/// </summary>
		public bool HasCurrentScreen()
		{
			return screenStack.Count >= 1;
		}

		/// <summary>
		/// It is true when a transition takes place.
		/// </summary>
		public bool IsTransitioning()
		{
			return isTransitioning;
		}

		public Screen CurrentScreen()
		{
			// Throws ArgumentOutOfRangeException when the stack is empty.
			return screenStack[screenStack.Count - 1];
		}

		public void SendGoBackRequest()
		{
			CurrentScreen().GoBackRequested();
		}

		/// <summary>
		/// Only one change at a time; stack fields such as targetPopScreen are shared, so
		/// overlapping calls would corrupt them. The pops ask before they write their targets.
		/// </summary>
		private void RefuseWhileTransitioning(Screen screen)
		{
			if (IsTransitioning())
			{
				throw new System.Exception("Can't change screens while a transition taking place. From: " + (HasCurrentScreen() ? CurrentScreen().name + " to " + (screen != null ? screen.name : string.Empty) : string.Empty));
			}
		}

		/// <summary>
		/// This method does all the magic, it receives the next screen to transit into, the screen manager action (push or pop), and the transition.
		/// </summary>
		private void Set(Screen screen, string action = "", Transition transition = null)
		{
			RefuseWhileTransitioning(screen);

			this.action = action; // The action is used to define if we are going back into the stack to go back, or push into a new screen.

			// No or default transition set and we are on the very first Screen, then don't transition!
			// A null screen (PopTo emptying the stack) has nothing to transit into either.
			if (transition == null && defaultTransition != null && screen != null)
			{
				// Skipped only for the very first screen, unless doTransitionOnFirstScreen is set.
				if (HasCurrentScreen() || doTransitionOnFirstScreen)
				{
					transition = defaultTransition.Create();
				}
			}

			if (screens.Contains(screen) || (screen == null && action == "pop"))
			{
				if (transition == null)
				{
					DoInstantTransitionTo(screen);
				}
				else
				{
					if (modalOverlay != null) modalOverlay.SetActive(true);
					StartCoroutine(DoTransitionTo(screen, transition));
				}
			}
			else
			{
				throw new System.Exception("Screen not found: " + screen.name);
			}
		}

		private void DoInstantTransitionTo(Screen screen)
		{
			// Stays true for the whole synchronous swap, so handlers of onAboutToChange cannot
			// start another change.
			isTransitioning = true;

			if (HasCurrentScreen())
			{
				CurrentScreen().gameObject.SetActive(false);
			}

			if (screen != null) screen.gameObject.SetActive(true);

			SetCurrentScreen(screen);

			isTransitioning = false;
		}

		private IEnumerator DoTransitionTo(Screen screen, Transition transition)
		{
			isTransitioning = true;

			if (HasCurrentScreen())
			{
				CurrentScreen().TransitionOutStarted();
			}

			// The transition itself must call SetCurrentScreen, which is where the stack gets
			// updated.
			yield return transition.Begin(screenStack.Count > 0 ? CurrentScreen() : null, screen);

			// Removes the component Create added, so each transition object serves exactly one
			// change.
			Destroy(transition);

			// Cleared before TransitionInEnded, so that callback may start another screen change.
			isTransitioning = false;

			screen.TransitionInEnded();

			if (modalOverlay != null) modalOverlay.SetActive(false);
		}

		private void HideAll()
		{
			foreach (Screen s in screens)
			{
				s.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Public because transitions call it midway; calling it with no pending action throws.
		/// </summary>
		public void SetCurrentScreen(Screen screen)
		{
			if (onAboutToChange != null)
			{
				onAboutToChange();
			}

			if (action == "push")
			{
				screenStack.Add(screen);
			}
			else if (action == "pop")
			{
				if (targetPopScreen != null && !screenStack.Contains(targetPopScreen))
				{
					throw new System.Exception("Target pop screen is not in the stack: " + targetPopScreen);
				}

				// When the target is null this empties the stack completely.
				while (screenStack.Count > 0 && screenStack[screenStack.Count - 1] != targetPopScreen)
				{
					screenStack.RemoveAt(screenStack.Count - 1);
				}

				if (screenToAddAfterPopTo != null)
				{
					screenStack.Add(screenToAddAfterPopTo);
				}

				// Reset so a later push does not reuse stale pop targets.
				targetPopScreen = null;
				screenToAddAfterPopTo = null;
			}
			else
			{
				throw new System.Exception("Unknown screen action: " + action);
			}

			action = string.Empty;
		}
	}
}
