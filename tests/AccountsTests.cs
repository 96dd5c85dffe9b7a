/*
 * Drives the account flows through their screens against PlayFabServer, whose accounts,
 * reachability and sessions each test sets directly. The flows covered are guest play, sign-up
 * with email, sign-in, password recovery, sign-out and clearing local data, and the background
 * sync of player data. Each step calls a screen's handler, and Settle lets the queued work finish.
 * The test then checks the current screen, the popup text, the backend account and PlayerPrefs.
 * Sync timing is moved forward with Host.RunSeconds and Host.RunFrames, so the simulated time in
 * each step is part of what is checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core;
using Example;
using Models;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Views;
using Xunit;

namespace Game.Tests
{
	public class AccountsTests : GameTest
	{
		/// <summary>
		/// Sets the field's text directly, without raising its edit events. A test that needs an
		/// edit handler calls it itself, as the sign-up test does with EmailEdited.
		/// </summary>
		private static void Type(Component screen, string field, string text)
		{
			Scene.Get<InputField>(screen, field).text = text;
		}

		/// <summary>
		/// Creates the backend account most tests use, with 7 lives and a HighScore of 900 already
		/// stored. A sign-in is then checked by those values reaching User.Data.
		/// </summary>
		private static PlayFabAccount Alice()
		{
			PlayFabAccount alice = PlayFabServer.CreateAccount("alice", "alice@mail.example", "secret1", "alice");
			alice.Data["lives"] = "7";
			alice.Statistics["HighScore"] = 900;
			return alice;
		}

		[Fact]
		public void SignUpWithEmailCarriesTheGuestProgressIntoTheNewAccount()
		{
			PlayAsGuest();
			// The guest's 2 added lives are what must carry over: the guest ends with 5, and the
			// new account must hold the same 5.
			User.Data.AddLives(2);
			screens.Push(Scene.Find<Stats>());
			Settle();
			Scene.Find<Stats>().CreateAccount();
			Settle();
			// Reached from Stats while already playing as a guest, the sign-in options do not
			// offer guest play again.
			Assert.False(Shown(Current, "playAsGuest"));
			((SignInOptions)Current).SignUp();
			Settle();
			SignUpWithEmail signUp = (SignUpWithEmail)Current;
			Type(signUp, "fullName", "Alice Doe");
			Type(signUp, "emailAddress", "alice@mail.example");
			signUp.EmailEdited();
			Assert.Equal("alice", Scene.Get<InputField>(signUp, "username").text);
			Type(signUp, "password", "secret1");
			signUp.CreateAccount();
			Settle();
			Assert.IsType<MainMenu>(Current);
			// Six seconds lets the guest progress sync to the new account before the backend is
			// checked.
			Host.RunSeconds(6);

			PlayFabAccount alice = PlayFabServer.Find("alice");
			Assert.Equal("alice@mail.example", alice.Email);
			Assert.Equal("Alice Doe", alice.Data["full-name"]);
			Assert.Equal("5", alice.Data["lives"]);
			Assert.Equal(5, User.Data.Lives());
		}

		[Fact]
		public void SignUpRefusesEmptyFieldsAndATakenEmail()
		{
			PlayFabServer.CreateAccount("alice", "alice@mail.example", "secret1");
			StartGame();
			((SignInOptions)Current).SignUp();
			Settle();
			SignUpWithEmail signUp = (SignUpWithEmail)Current;
			Type(signUp, "fullName", "Bob");
			Type(signUp, "emailAddress", "bob@mail.example");
			signUp.CreateAccount();
			Settle();
			// The username and password are both empty, and the message names the username.
			Assert.Equal("Please enter a username.", PopupText);

			Type(signUp, "emailAddress", "alice@mail.example");
			Type(signUp, "username", "bob");
			Type(signUp, "password", "secret2");
			signUp.CreateAccount();
			Settle();
			// Popup text is a title and a message joined by " | ". The taken email is refused, and
			// the backend still holds only its one account.
			Assert.Equal("SIGN UP FAILED | Email address is not available.", PopupText);
			Assert.Single(PlayFabServer.Accounts);
		}

		[Fact]
		public void SignInLoadsThePlayersDataAndTheNextLaunchSignsInFromTheStoredAccount()
		{
			Alice();
			StartGame();
			// A wrong password leaves the sign-in screen open with its fields filled, so only the
			// password is retyped below.
			SignIn("alice", "wrong1");
			Assert.Equal("LOGIN FAILED | Invalid username or password.", PopupText);

			Type(Current, "password", "secret1");
			((Views.SignIn)Current).SignInWithUsernameAndPassword();
			Settle();
			Assert.IsType<MainMenu>(Current);
			Assert.Equal(7, User.Data.Lives());
			Assert.Equal(900, User.Data.HighScore());

			// The relaunch signs in from the stored account straight to the main menu, with the
			// player's lives loaded again.
			RestartGame();
			Assert.IsType<MainMenu>(Current);
			Assert.Equal("alice", User.Instance.Name());
			Assert.Equal(7, User.Data.Lives());
		}

		[Fact]
		public void PasswordRecoverySendsTheEmailAndLeavesTheScreen()
		{
			Alice();
			StartGame();
			((SignInOptions)Current).SignIn();
			Settle();
			((Views.SignIn)Current).ForgotPassword();
			Settle();
			PasswordRecovery recovery = (PasswordRecovery)Current;
			Type(recovery, "email", "nobody@mail.example");
			recovery.Submit();
			Settle();
			// An unknown email gets a generic failure, and the recovery screen stays open so the
			// email can be retyped.
			Assert.Equal("RECOVERY EMAIL FAILED | Please try again.", PopupText);
			ShownPopup.CloseTapped();
			Settle();

			Type(recovery, "email", "alice@mail.example");
			recovery.Submit();
			Settle();
			Assert.Equal("You will receive an email shortly to reset your password.", PopupText);
			Assert.Equal(new[] { "alice@mail.example" }, PlayFabServer.RecoveryEmailsSent);
			ShownPopup.CloseTapped();
			Settle();
			// Closing the success popup leaves recovery and returns to the sign-in screen it was
			// opened from.
			Assert.IsType<Views.SignIn>(Current);
		}

		[Fact]
		public void GuestProgressStaysOnTheDeviceAndTheGuestSessionResumes()
		{
			PlayAsGuest();
			Assert.IsType<MainMenu>(Current);
			User.Data.AddLives(2);
			Host.RunSeconds(10);
			// Ten seconds on, the guest's addition is still queued under the Guest prefix in
			// PlayerPrefs. It is held as a pending #add-lives delta of 2, not as a total.
			Assert.Equal("{\"#add-lives\":\"2\"}", PlayerPrefs.GetString("Guest>>userDataToSync"));
			Assert.True(PersistenceManager.Instance.IsThereDataToSave());

			// On relaunch the guest session resumes, and the queued delta is counted into the
			// lives, giving 5.
			RestartGame();
			Assert.IsType<MainMenu>(Current);
			Assert.True(User.Instance.IsPlayingAsGuest());
			Assert.Equal(5, User.Data.Lives());
		}

		[Fact]
		public void SignOutAndClearLocalDataForgetTheStoredAccount()
		{
			Alice();
			StartGame();
			SignIn("alice", "secret1");
			screens.Push(Scene.Find<Stats>());
			Settle();
			Scene.Find<Stats>().SignOut();
			Host.RunFrames(10);
			Assert.Equal("LOGOUT | Are you sure?", PopupText);
			// Button1 confirms the sign-out, which returns to the options with guest play offered
			// again.
			ShownPopup.Button1Tapped();
			Settle();
			Assert.IsType<SignInOptions>(Current);
			Assert.True(Shown(Current, "playAsGuest"));
			Assert.False(User.Instance.IsSignedIn());
			RestartGame();
			Assert.IsType<SignInOptions>(Current);

			SignIn("alice", "secret1");
			// Clearing local data signs out and also drops the stored sign-in information, so the
			// next launch shows the sign-in options.
			Scene.Find<Views.Settings>().ClearLocalData();
			Host.RunFrames(10);
			Assert.Equal("LOCAL DATA CLEARED | Please restart the game.", PopupText);
			Assert.False(User.Instance.IsSignedIn());
			Assert.False(User.Instance.HasSignInInformation());
			RestartGame();
			Assert.IsType<SignInOptions>(Current);
		}

		[Fact]
		public void PlayerDataIsSavedPerPlayerAndSentToTheBackend()
		{
			PlayFabAccount alice = Alice();
			StartGame();
			SignIn("alice", "secret1");
			User.Data.AddLives(4);
			User.Data.SetHighScore(1200);
			Host.RunFrame();
			// One frame after a change, it is queued per player under the PlayFab id prefix. Lives
			// are queued as a pending delta, and statistics as their absolute value.
			Assert.Equal("{\"#add-lives\":\"4\"}", PlayerPrefs.GetString(alice.PlayFabId + ">>userDataToSync"));
			Assert.Equal("{\"HighScore\":1200}", PlayerPrefs.GetString(alice.PlayFabId + ">>statisticsToSync"));

			// Within a second the queue is flushed. The stored 7 lives plus the 4 added give 11 on
			// the backend, and nothing is left to save.
			Host.RunSeconds(1);
			Assert.Equal("11", alice.Data["lives"]);
			Assert.Equal(1200, alice.Statistics["HighScore"]);
			Assert.Equal(11, User.Data.Lives());
			Assert.False(PersistenceManager.Instance.IsThereDataToSave());

			// A number or a truth value reaches the backend as its text rather than removing the key.
			RemoteDataProviders.Instance.Current.UpdateUserData(new Dictionary<string, object> { { "lives", 12 }, { "has-rated-app", true } }, () => { }, null);
			Host.RunSeconds(1);
			Assert.Equal("12", alice.Data["lives"]);
			Assert.Equal("True", alice.Data["has-rated-app"]);
		}

		[Fact]
		public void SyncSendsAtomicKeysInTheFirstBatchAndWaitsLongerAfterAFailure()
		{
			PlayFabAccount alice = Alice();
			StartGame();
			SignIn("alice", "secret1");
			// With the backend down, the first attempt fails, and the queue holds stars, twenty
			// note keys and the lives delta.
			PlayFabServer.Unreachable = true;
			PersistenceManager.Instance.SetString("stars", "3");
			for (int i = 0; i < 20; i++)
			{
				PersistenceManager.Instance.SetString("note" + i, "x");
			}
			User.Data.AddLives(1);
			Host.RunSeconds(1);
			PlayFabServer.Unreachable = false;
			// Twenty-five seconds after the backend returns, nothing has arrived yet and lives are
			// still 7. After a failure, the next attempt waits longer than the usual interval.
			Host.RunSeconds(25);
			Assert.Equal("7", alice.Data["lives"]);

			// The first batch carries the lives delta, stars and 8 notes, 10 keys in all. Each
			// further 6-second step sends 10 more notes, so 8 + 10 = 18.
			Host.RunSeconds(6);
			Assert.Equal("8", alice.Data["lives"]);
			Assert.Equal("3", alice.Data["stars"]);
			Assert.Equal(8, alice.Data.Keys.Count(key => key.StartsWith("note")));
			Host.RunSeconds(6);
			Assert.Equal(18, alice.Data.Keys.Count(key => key.StartsWith("note")));
		}

		[Fact]
		public void LivesAddedWhileTheCommandIsOnItsWayStayOwed()
		{
			PlayFabAccount alice = Alice();
			StartGame();
			SignIn("alice", "secret1");
			// The synchronizer and its syncsLeft counter are read by field name, to catch the
			// moment a request is in flight.
			PersistentDataSynchronizer sync = Scene.Get<PersistentDataSynchronizer>(PersistenceManager.Instance, "synchronizer");
			User.Data.AddLives(3);
			// Runs until the sync carrying the 3 lives is in flight, then adds 2 more before it
			// completes.
			Host.RunUntil(() => Scene.Get<int>(sync, "syncsLeft") > 0);
			User.Data.AddLives(2);
			Host.RunUntil(() => Scene.Get<int>(sync, "syncsLeft") == 0);
			// Only the 3 sent reach the backend (7 + 3 = 10). The 2 added meanwhile stay owed
			// under #add-lives, while the local total already counts them as 12.
			Assert.Equal("10", alice.Data["lives"]);
			Assert.Equal("2", PersistenceManager.Instance.GetString("#add-lives"));
			Assert.Equal(12, User.Data.Lives());

			// The next sync sends the owed 2, which brings the backend to 12 and clears the
			// pending key.
			Host.RunSeconds(6);
			Assert.Equal("12", alice.Data["lives"]);
			Assert.Equal("", PersistenceManager.Instance.GetString("#add-lives"));
			Assert.Equal(12, User.Data.Lives());
		}

		[Fact]
		public void AStoredAccountSignsInOfflineFromTheSnapshotWhenTheServerFails()
		{
			PlayFabAccount alice = Alice();
			StartGame();
			SignIn("alice", "secret1");
			User.Data.AddLives(1);
			Host.RunSeconds(1);
			Assert.Equal("8", alice.Data["lives"]);

			// With the backend down at relaunch, the stored account still signs in, and the 8
			// lives last synced are shown.
			PlayFabServer.Unreachable = true;
			RestartGame();
			Assert.IsType<MainMenu>(Current);
			Assert.True(User.Instance.IsSignedIn());
			Assert.Equal(8, User.Data.Lives());
			User.Data.AddLives(2);
			Host.RunSeconds(6);
			// While the backend is unreachable the 2 new lives stay local. The 31 seconds allow
			// for the longer wait after failures, and then 8 + 2 = 10 arrives.
			Assert.Equal("8", alice.Data["lives"]);
			PlayFabServer.Unreachable = false;
			Host.RunSeconds(31);
			Assert.Equal("10", alice.Data["lives"]);
		}

		[Fact]
		public void AnExpiredSessionSignsInAgainAndRetriesTheRequest()
		{
			PlayFabAccount alice = Alice();
			StartGame();
			SignIn("alice", "secret1");
			PlayFabServer.ExpireSession();
			User.Data.AddLives(1);
			Host.RunSeconds(6);
			// The first request after expiry signs in again with the stored password and is
			// retried, so the life arrives.
			Assert.Equal("8", alice.Data["lives"]);

			PlayFabServer.ExpireSession();
			// With the password changed on the backend, the renewed sign-in fails, and the life
			// stays queued rather than lost.
			alice.Password = "changed1";
			User.Data.AddLives(1);
			Host.RunSeconds(6);
			Assert.Equal("8", alice.Data["lives"]);
			Assert.True(PersistenceManager.Instance.IsThereDataToSave());
		}

		[Fact]
		public void WaitingForBackgroundRequestsEndsFifteenSecondsAfterItBegan()
		{
			StartGame();
			// The news check is on its way, so a request is pending.
			News.Instance.SignedIn();
			bool done = false;
			// WaitForPendingRequests is private, so it is invoked by reflection and stepped by
			// hand as an enumerator. Its callback sets done when the wait ends.
			IEnumerator wait = (IEnumerator)typeof(User).GetMethod("WaitForPendingRequests", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(User.Instance, new object[] { (Action)(() => done = true) });
			// The first step yields because the news request is pending.
			Assert.True(wait.MoveNext());
			// The device was asleep for a minute while the wait went on.
			FieldInfo startTime = wait.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Single(f => f.Name.Contains("startTime"));
			// The enumerator's startTime field is found by name and moved back 61 seconds, well
			// past the fifteen-second limit. The next step then ends the wait and calls the
			// callback.
			startTime.SetValue(wait, DateTime.Now.AddSeconds(-61));
			Assert.False(wait.MoveNext());
			Assert.True(done);
		}
	}
}
