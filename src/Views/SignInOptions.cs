/*
 * Entry screen for choosing between email sign-up, Facebook sign-up, signing in or playing as a
 * guest. showPlayAsGuestOnEnable does two jobs: it shows the guest button, and when false it lets
 * back navigation leave this screen. Going back unsubscribes first and then calls PlayAsGuest with
 * both flags false. Any guest sign-in event raised then does not reach GoToNextScreen before the
 * screen is popped.
 */
using Core;
using Models;
using PlayFab;
using TapjoyUnity;
using UnityEngine;

namespace Views
{
	public class SignInOptions: PhraseCrunchScreen
	{
		[SerializeField] GameObject playAsGuest = null;
		[SerializeField] private PhraseCrunchScreen signInScreen = null;
		[SerializeField] private PhraseCrunchScreen signUpScreen = null;
		[SerializeField] private PhraseCrunchScreen completeProfileScreen = null;
		[SerializeField] private MainMenu mainMenuScreen = null;

		/// <summary>
		/// Defaults to true, so unless a caller sets it false before enable, the guest option shows
		/// and going back is blocked.
		/// </summary>
		private bool showPlayAsGuestOnEnable = true;

		public void ShowPlayAsGuestOnEnable(bool show)
		{
			showPlayAsGuestOnEnable = show;
		}

		public override bool CanGoBack()
		{
			return !showPlayAsGuestOnEnable;
		}

		public override void GoBackRequested()
		{
			UnsubscribeFromUserEvents();
			user.PlayAsGuest(false, false);
			screens.Pop();
		}

		public void OnEnable()
		{
			SubscribeToUserEvents();
			SetUpPlayAsGuestButton();
		}

		public void OnDisable()
		{
			if (User.HasInstance())
				UnsubscribeFromUserEvents();
		}

		private void SubscribeToUserEvents()
		{
			// Sign-up success and guest sign-in share one handler, which pushes the main menu.
			user.signUpSucceeded += GoToNextScreen;
			user.signUpFailed += SignUpFailed;
			user.mustCompleteProfile += MustCompleteProfile;
			user.signedInAsGuest += GoToNextScreen;
		}

		private void UnsubscribeFromUserEvents()
		{
			user.signUpSucceeded -= GoToNextScreen;
			user.signUpFailed -= SignUpFailed;
			user.mustCompleteProfile -= MustCompleteProfile;
			user.signedInAsGuest -= GoToNextScreen;
		}

		private void SetUpPlayAsGuestButton()
		{
			playAsGuest.SetActive(showPlayAsGuestOnEnable);
		}

		public void SignUpWithFacebook()
		{
			TrackSignUpEvent("Facebook");
			user.SignUpWithFacebook();
		}

		private void MustCompleteProfile()
		{
			screens.Push(completeProfileScreen);
		}

		private void GoToNextScreen()
		{
			mainMenuScreen.PlayAnimationFromStartOnEnable();
			screens.Push(mainMenuScreen);
		}

		private void SignUpFailed(PlayFabError error, string message)
		{
			popup.Alert(Popup.Type.Alert1, "SIGN UP FAILED", message);
		}

		public void SignIn()
		{
			screens.Push(signInScreen);
		}

		public void SignUp()
		{
			TrackSignUpEvent("Email");
			Tapjoy.TrackEvent("email-signup-started", 0);
			screens.Push(signUpScreen);
		}

		public void PlayAsGuest()
		{
			TrackSignUpEvent("Guest");
			user.PlayAsGuest(true, true);
		}

		private void TrackSignUpEvent(string type)
		{
			// Each sign-up path records the same event name, with its method passed as the
			// parameter: Facebook, Email or Guest.
			Tapjoy.TrackEvent(null, "sign-up", type, null, 0);
		}
	}
}
