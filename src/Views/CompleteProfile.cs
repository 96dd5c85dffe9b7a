/*
 * Collects a username from a player whose profile is unfinished and sends it through
 * user.ProfileCompleted behind a processing popup. On success, the screen stack is cleared down to
 * the main menu; on failure, the returned message is shown in an alert.
 */
using Core;
using Models;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	/// <summary>
	/// Asks a player who signed up through Facebook for a username.
	/// </summary>
	public class CompleteProfile : PhraseCrunchScreen
	{
		[SerializeField] private InputField username = null;
		[SerializeField] private MainMenu mainMenuScreen = null;

		public void OnEnable()
		{
			Util.ClearInputFields(username);
		}

		public override void TransitionInEnded()
		{
			Util.SelectAndActivate(username);
		}

		public void Submit()
		{
			// Only an empty name is caught here; any other text goes on to user.ProfileCompleted.
			if (string.IsNullOrEmpty(username.text))
			{
				popup.UserError("Please enter a username.");
				return;
			}

			popup.Processing();
			user.ProfileCompleted(username.text, ProfileCompleted, ProfileFailed);
		}

		private void ProfileCompleted()
		{
			// Navigation waits until the processing popup has closed.
			popup.Hide(() =>
			{
				mainMenuScreen.PlayAnimationFromStartOnEnable();
				screens.PopAllAndPush(mainMenuScreen);
			});
		}

		private void ProfileFailed(PlayFabError error, string message)
		{
			popup.Hide(() => popup.Alert(Popup.Type.Alert1, "SIGN UP FAILED", message));
		}
	}
}
