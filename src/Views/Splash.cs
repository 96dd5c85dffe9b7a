/*
 * Startup screen that loads default game variables, builds missions and locked subcategories, then
 * tries an automatic sign-in after ten frames. It listens for every user outcome. Sign-in, sign-up
 * or guest success all lead to Begin. Begin goes to the main menu when the user is signed in or
 * playing as a guest, and to the sign-in options otherwise. Failures offer a retry or a fallback
 * to guest play.
 */
using Core;
using Models;
using PlayFab;
using TapjoyUnity;
using UnityEngine;

namespace Views
{
	public class Splash: PhraseCrunchScreen
	{
		[SerializeField] private GameObject spinner = null;

		[SerializeField] private PhraseCrunchScreen completeProfileScreen = null;
		[SerializeField] private SignInOptions signInOptionsScreen = null;
		[SerializeField] private MainMenu mainMenuScreen = null;

		private GameVariablesLoader gameVariablesLoader; // Must be held in memory because subscribed to events

		public void OnEnable()
		{
			user.signInSucceeded += Begin;
			user.signUpSucceeded += Begin;
			user.mustCompleteProfile += MustCompleteProfile;
			user.signInFailed += SignInFailed;
			user.signUpFailed += SignInFailed;
			user.signedInAsGuest += Begin;

			spinner.SetActive(false);

			gameVariablesLoader = new GameVariablesLoader();
			gameVariablesLoader.LoadDefaults();

			MissionBuilder.Instance.Build();
			LockedSubcategories.Instance.Initialize();

			Util.DoAfterFrames(this, () => CheckAutoSignIn(), 10);
		}

		public void OnDisable()
		{
			if (User.HasInstance())
			{
				user.signInSucceeded -= Begin;
				user.signUpSucceeded -= Begin;
				user.mustCompleteProfile -= MustCompleteProfile;
				user.signInFailed -= SignInFailed;
				user.signUpFailed -= SignInFailed;
				user.signedInAsGuest -= Begin;
			}
		}

		/// <summary>
		/// Stored credentials take priority over guest mode. With neither, Begin runs at once and,
		/// unless the user already counts as signed in, shows the sign-in options.
		/// </summary>
		private void CheckAutoSignIn()
		{
			if (user.HasSignInInformation())
			{
				spinner.SetActive(true);
				user.SignInWithStoredAccount();
			}
			else if (user.IsPlayingAsGuest())
			{
				spinner.SetActive(true);
				user.PlayAsGuest(true, false);
			}
			else
			{
				Begin();
			}
		}

		private void Begin()
		{
			spinner.SetActive(false);

			if (user.IsSignedIn() || user.IsPlayingAsGuest())
				GoToMainMenu();

			else
				screens.PopAllAndPush(signInOptionsScreen);
		}

		private void GoToMainMenu()
		{
			mainMenuScreen.PlayAnimationFromStartOnEnable();
			screens.PopAllAndPush(mainMenuScreen);
		}

		private void MustCompleteProfile()
		{
			screens.PopAllAndPush(completeProfileScreen);
		}

		private void SignInFailed(PlayFabError error, string message)
		{
			// Try Again reruns the same automatic check. The guest choice signs out before
			// starting guest play.
			popup.Confirmation(Popup.Type.Alert1, "UNABLE TO LOGIN", "Check internet connection.", null, "Try Again", CheckAutoSignIn, "Play as Guest", () => { user.SignOut(); user.PlayAsGuest(true, false); });
		}
	}
}
