/*
 * Collects name, email, username and password, checks them in that order and passes them to the
 * user's sign-up. Listeners are attached on enable and removed on disable. Success records an
 * analytics event and replaces the whole screen stack with the main menu, an incomplete profile
 * pushes the profile screen, and failure shows an alert. The first field gets focus once the
 * transition in has finished.
 */
using Core;
using Models;
using PlayFab;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	public class SignUpWithEmail: PhraseCrunchScreen
	{
		[SerializeField] private InputField fullName = null;
		[SerializeField] private InputField emailAddress = null;
		[SerializeField] private InputField username = null;
		[SerializeField] private InputField password = null;
		[SerializeField] private PhraseCrunchScreen completeProfileScreen = null;
		[SerializeField] private MainMenu mainMenuScreen = null;

		public void OnEnable()
		{
			Util.ClearInputFields(fullName, emailAddress, username, password);

			SubscribeToUserEvents();
		}

		public void OnDisable()
		{
			if (User.HasInstance())
				UnsubscribeFromUserEvents();
		}

		private void SubscribeToUserEvents()
		{
			user.signUpSucceeded += SignedUp;
			user.mustCompleteProfile += MustCompleteProfile;
			user.signUpFailed += SignUpFailed;
		}

		private void UnsubscribeFromUserEvents()
		{
			user.signUpSucceeded -= SignedUp;
			user.mustCompleteProfile -= MustCompleteProfile;
			user.signUpFailed -= SignUpFailed;
		}

		public override void TransitionInEnded()
		{
			Util.SelectAndActivate(fullName);
		}

		public void Update() { }

		/// <summary>
		/// Suggests a username only while that field is empty: the text before the first @ becomes
		/// the name. An email that starts with @ yields an empty name and leaves the field empty.
		/// </summary>
		public void EmailEdited()
		{
			var email = EmailAddress;

			if (Username.Length == 0 && email.Contains("@"))
				username.text = email.Substring(0, email.IndexOf("@"));
		}

		public void CreateAccount()
		{
			if (Validate())
				user.SignUp(FullName, EmailAddress, Username, Password);
		}

		private void MustCompleteProfile()
		{
			screens.Push(completeProfileScreen);
		}

		private void SignedUp()
		{
			Tapjoy.TrackEvent("email-signup-completed", 0);
			mainMenuScreen.PlayAnimationFromStartOnEnable();
			// Clearing the stack here means back navigation cannot return to the sign-up screens.
			screens.PopAllAndPush(mainMenuScreen);
		}

		private void SignUpFailed(PlayFabError error, string message)
		{
			popup.Alert(Popup.Type.Alert1, "SIGN UP FAILED", message);
		}

		/// <summary>
		/// Checking stops at the first empty field, so only one message shows. Every field but the
		/// password is trimmed first.
		/// </summary>
		private bool Validate()
		{
			if (string.IsNullOrEmpty(FullName))
			{
				popup.UserError("Please enter your name.");
				return false;
			}

			if (string.IsNullOrEmpty(EmailAddress))
			{
				popup.UserError("Please enter your\nemail address.");
				return false;
			}

			if (string.IsNullOrEmpty(Username))
			{
				popup.UserError("Please enter a username.");
				return false;
			}

			if (string.IsNullOrEmpty(Password))
			{
				popup.UserError("Please enter a password.");
				return false;
			}

			return true;
		}

		private string FullName { get { return fullName.text.Trim(); } }
		private string EmailAddress { get { return emailAddress.text.Trim(); } }
		private string Username { get { return username.text.Trim(); } }
		private string Password { get { return password.text; } }
	}
}
