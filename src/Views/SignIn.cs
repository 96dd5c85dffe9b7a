/*
 * Handles sign-in with a username and password, or with Facebook, and routes the outcome. While
 * enabled, the screen listens to the user's sign-in events. Success pushes the main menu, an
 * incomplete profile pushes the profile screen, and failure shows an alert with the given message.
 * The fields are cleared on each enable, and the listeners are removed on disable only if the user
 * singleton still exists.
 */
using Core;
using Models;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class SignIn: PhraseCrunchScreen
	{
		[SerializeField] private InputField username = null;
		[SerializeField] private InputField password = null;
		[SerializeField] private MainMenu mainMenuScreen = null;
		[SerializeField] private PhraseCrunchScreen passwordRecoveryScreen = null;
		[SerializeField] private PhraseCrunchScreen completeProfileScreen = null;

		public void OnEnable()
		{
			Util.ClearInputFields(username, password);

			SubscribeToUserEvents();
		}

		public void OnDisable()
		{
			// The HasInstance guard keeps disable from reaching for a user object that no longer
			// exists.
			if (User.HasInstance())
				UnsubscribeFromUserEvents();
		}

		private void SubscribeToUserEvents()
		{
			user.signInSucceeded += SignedIn;
			user.mustCompleteProfile += MustCompleteProfile;
			user.signInFailed += SignInFailed;
		}

		private void UnsubscribeFromUserEvents()
		{
			user.signInSucceeded -= SignedIn;
			user.mustCompleteProfile -= MustCompleteProfile;
			user.signInFailed -= SignInFailed;
		}

		public void Update()
		{
			UpdateKeyboardOffset("Sign in without keyboard", "Sign in with keyboard");
		}

		public void SignInWithUsernameAndPassword()
		{
			if (ValidateFields())
				user.SignIn(Username, Password);
		}

		public void ForgotPassword()
		{
			screens.Push(passwordRecoveryScreen);
		}

		public void SignInWithFacebook()
		{
			user.SignInWithFacebook();
		}

		private void SignedIn()
		{
			mainMenuScreen.PlayAnimationFromStartOnEnable();
			screens.Push(mainMenuScreen);
		}

		private void MustCompleteProfile()
		{
			screens.Push(completeProfileScreen);
		}

		private void SignInFailed(PlayFabError error, string message)
		{
			popup.Alert(Popup.Type.Alert1, "LOGIN FAILED", message);
		}

		/// <summary>
		/// The username is trimmed before the check, so one made only of spaces fails. The password
		/// is not trimmed, so spaces count as input.
		/// </summary>
		private bool ValidateFields()
		{
			if (string.IsNullOrEmpty(Username))
			{
				popup.UserError("Please enter your username.");
				return false;
			}

			if (string.IsNullOrEmpty(Password))
			{
				popup.UserError("Please enter your password.");
				return false;
			}

			return true;
		}

		private string Username { get { return username.text.Trim(); } }
		private string Password { get { return password.text; } }
	}
}
