/*
 * Tests for the popups shown around play: the rating and feedback flow after a level, recurring
 * popups on login, level tips and the popup gallery. Crunched builds a finished level: it goes
 * back to the main menu, marks the previous level beaten so this one counts as newly unlocked,
 * wins every stage with zero points and pushes the results screen. PopupText is read as "title |
 * body", or as a view name in brackets, and taps go through the shown popup's buttons.
 * NextRecurringPopup and the local Due show and close recurring popups one at a time, in the order
 * RecurringPopups chooses.
 */
using System;
using System.Collections.Generic;
using Core;
using Example;
using Models;
using SecPlayerPrefs;
using UnityEngine;
using Views;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Game.Tests
{
	public class PopupsTests : GameTest
	{
		/// <summary>
		/// The level was just won (newly unlocked or replayed): its results screen shows.
		/// </summary>
		private LevelCrunched Crunched(int level, bool unlocked = true)
		{
			// Pushing the results screen from the main menu gives every test the same screen
			// stack, so MainMenu() on it returns to a known screen.
			if (!(Current is MainMenu))
			{
				screens.PopTo(Scene.Find<MainMenu>());
				Settle();
			}
			LevelCrunchProgress progress = LevelCrunchProgress.Instance;
			if (unlocked)
			{
				// The previous level is saved as beaten with 0 stars and 0 points; with unlocked
				// false this step is skipped and the play is a replay.
				User.Data.SaveLevelStats(progress.GetLevelByIndex(level - 1), true, 0, 0);
			}
			progress.StartLevel(progress.GetLevelByIndex(level));
			GeneralProgress.Instance.CurrentPhrase = Phrases.Instance.FromString("Rhode Island");
			// StageWon runs before the first check and again after each AdvanceInLevel, so the
			// last stage is won exactly once and never followed by an advance.
			for (progress.StageWon(0); !progress.JustPlayedLastStage(); progress.StageWon(0))
			{
				progress.AdvanceInLevel();
			}
			screens.Push(Scene.Find<LevelCrunched>());
			Settle();
			return (LevelCrunched)Current;
		}

		/// <summary>
		/// The popup the results screen shows by itself after the level, if any.
		/// </summary>
		private string AskedAfter(int level, bool unlocked = true)
		{
			Crunched(level, unlocked);
			Host.RunSeconds(5);
			return PopupText;
		}

		[Fact]
		public void EnjoyingTheGameLeadsToTheStoreAndALifeThenTheNavigationGoesOn()
		{
			PlayAsGuest();
			int lives = User.Data.Lives();
			// Level 6 asks for a rating when the player leaves for the menu. Button1 means
			// enjoying the game, and a second Button1 opens one store link, gives a life and marks
			// the app as rated.
			Crunched(6).MainMenu();
			Settle();
			Assert.Equal("[RateManager ratePopupView]", PopupText);
			Tap(ShownPopup.Button1Tapped);
			Assert.Equal("[RateManager reviewPopupView]", PopupText);
			Tap(ShownPopup.Button1Tapped);
			Assert.Single(NPBinding.Utility.OpenedStoreLinks);
			Assert.Equal(lives + 1, User.Data.Lives());
			Assert.Equal("THANK YOU! | You have been awarded with <b>a life</b>!", PopupText);
			Tap(ShownPopup.CloseTapped);
			Assert.IsType<MainMenu>(Current);
			Assert.True(User.Data.HasRatedApp());
		}

		[Fact]
		public void NotEnjoyingTheGameLeadsToFeedbackAndTheNavigationGoesOn()
		{
			PlayAsGuest();
			int lives = User.Data.Lives();
			Crunched(6).MainMenu();
			Settle();
			// Button2 means not enjoying it, and Button1 on the feedback popup opens a mail
			// composer; that also gives a life.
			Tap(ShownPopup.Button2Tapped);
			Assert.Equal("[RateManager feedbackPopupView]", PopupText);
			Tap(ShownPopup.Button1Tapped);
			Assert.IsType<MailShareComposer>(Assert.Single(NPBinding.Sharing.Shown));
			Assert.Equal(lives + 1, User.Data.Lives());
			Assert.Equal("THANK YOU! | You have been awarded with <b>1 lives</b>!", PopupText);
			Tap(ShownPopup.CloseTapped);
			Assert.IsType<MainMenu>(Current);

			// Declining the feedback goes on as well.
			Crunched(6).MainMenu();
			Settle();
			Tap(ShownPopup.Button2Tapped);
			// Declining both the rating and the feedback still returns to the menu and doesn't
			// count as rated.
			Tap(ShownPopup.Button2Tapped);
			Assert.IsType<MainMenu>(Current);
			Assert.False(User.Data.HasRatedApp());
		}

		[Fact]
		public void RatingIsAskedEveryFourLevelsOnceASessionUntilRated()
		{
			PlayAsGuest();
			// Trace: levels 6, 10, 14, 18 and 22 are four apart. 7 gets nothing, 10 shows its
			// world mission instead, the replay of 14 gets nothing, and the unlocked 14 asks. That
			// ask is declined, so 18 gets nothing in the same session.
			Assert.Null(AskedAfter(7));
			// Not when the level beats a world: its mission shows, then nothing.
			Assert.StartsWith("Beat World 1", AskedAfter(10));
			Tap(ShownPopup.CloseTapped);
			Assert.Null(PopupText);
			Assert.Null(AskedAfter(14, false));
			Assert.Equal("[RateManager reviewPopupViewV2]", AskedAfter(14));
			Tap(ShownPopup.Button2Tapped);
			Assert.Null(AskedAfter(18));

			// Back from the background: a new session.
			RateManager.Instance.OnApplicationPause(false);
			Assert.Equal("[RateManager reviewPopupViewV2]", AskedAfter(18));
			Tap(ShownPopup.Button1Tapped);
			Tap(ShownPopup.CloseTapped);
			RateManager.Instance.OnApplicationPause(false);
			Assert.Null(AskedAfter(22));
		}

		[Fact]
		public void AGuestIsAskedToCreateAUsernameOnTheThirdLogin()
		{
			PlayAsGuest();
			Assert.Null(PopupText);
			// Each restart is one more login: the second shows RecurringPopup2 and the third asks
			// for a username. Accepting opens sign-in with the guest option hidden.
			RestartGame();
			Assert.Equal("[RecurringPopup2 popupView]", PopupText);
			RestartGame();
			Assert.Equal("CREATE A USERNAME | Unlock <b>Crunch Buddies</b> and sync your progress across devices.", PopupText);
			Tap(ShownPopup.Button1Tapped);
			SignInOptions options = Assert.IsType<SignInOptions>(Current);
			Assert.False(Scene.Get<GameObject>(options, "playAsGuest").activeSelf);
			Assert.False(User.Instance.IsPlayingAsGuest());
		}

		/// <summary>
		/// The title (or view) of the recurring popup the menu would show now, shown then closed.
		/// </summary>
		private string NextRecurringPopup(Action<PopupView> answer = null)
		{
			// Returns null when nothing is due. ShowFirst shows just one popup, and only its title
			// is kept; with no answer given, the popup is hidden.
			if (!RecurringPopups.Instance.MustShowAny())
			{
				return null;
			}
			RecurringPopups.Instance.ShowFirst(() => { });
			Settle();
			string shown = PopupText.Split(" | ")[0];
			Tap(answer == null ? (Action)(() => Popup.Instance.Hide()) : () => answer(ShownPopup));
			return shown;
		}

		[Fact]
		public void RecurringPopupsFollowTheirOrderConditionsAndSpacing()
		{
			PlayAsGuest();
			Popup.Instance.Hide();
			// Keeps showing and hiding until nothing is due, and lists the titles in the order
			// they came.
			string Due()
			{
				List<string> shown = new List<string>();
				while (RecurringPopups.Instance.MustShowAny())
				{
					shown.Add(NextRecurringPopup());
				}
				return string.Join(", ", shown);
			}

			// From the second run until the life is taken; closed, it lets the caller go on.
			PlayerPrefs.SetInt("app-runs", 2);
			int lives = User.Data.Lives();
			bool closed = false;
			RecurringPopups.Instance.ShowFirst(() => closed = true);
			Settle();
			Assert.True(Shown(ShownPopup, "closeContainer"));
			Tap(ShownPopup.CloseTapped);
			Assert.True(closed);
			// Closing the first popup didn't take its life, so RecurringPopup8 is still due;
			// Button1 takes it, and then nothing is left.
			Assert.Equal("[RecurringPopup8 view]", NextRecurringPopup(view => view.Button1Tapped()));
			Assert.Equal(lives + 1, User.Data.Lives());
			Assert.Empty(Due());

			// In their order; the challenge's once it can be played.
			User.Data.CountLogin();
			User.Data.CountLogin();
			// The daily challenge stays out of this list until LevelCrunchPopupWasShown marks
			// Level Crunch as seen.
			Assert.Equal("[RecurringPopup2 popupView], CREATE A USERNAME, BONUS CATEGORY", Due());
			User.Data.LevelCrunchPopupWasShown();
			Assert.Equal("DAILY CHALLENGE", Due());

			// The sale 30 days after it was first seen, while payments are possible.
			string sale = PersistenceManager.Instance.GetUserKey("recurring-popup-5-last-shown");
			// The last-shown time is stored in UTC, 30 days back; with payments impossible the
			// sale is still held back.
			SecurePlayerPrefs.SetString(sale, Util.SerializeDate(DateTime.Now.ToUniversalTime().AddDays(-30)));
			NPBinding.Billing.PaymentsPossible = false;
			Assert.Empty(Due());
			NPBinding.Billing.PaymentsPossible = true;
			Assert.Equal("SUPER SALE!", Due());

			// Every two logins, the bonus category every three, the share popup every three after its second.
			User.Data.CountLogin();
			User.Data.CountLogin();
			Assert.Equal("DAILY CHALLENGE, [RecurringPopup2 popupView], CREATE A USERNAME", Due());
			User.Data.CountLogin();
			Assert.Equal("BONUS CATEGORY", Due());
			User.Data.CountLogin();
			Assert.Equal("DAILY CHALLENGE, [RecurringPopup2 popupView], CREATE A USERNAME", Due());

			// After a purchase neither offer shows.
			User.Data.PurchasedInfiniteCategorySwaps("InfiniteCategorySwaps.Sale", 1.49);
			// The sale date is moved back again, so only the purchase can keep the sale away.
			SecurePlayerPrefs.SetString(sale, Util.SerializeDate(DateTime.Now.ToUniversalTime().AddDays(-30)));
			User.Data.CountLogin();
			User.Data.CountLogin();
			Assert.Equal("DAILY CHALLENGE, CREATE A USERNAME", Due());
			User.Data.CountLogin();
			Assert.Equal("[RecurringPopup2 popupView]", Due());
		}

		[Fact]
		public void SignedInPlayersWithoutABuddyAreAskedToAddOne()
		{
			PlayFab.PlayFabServer.CreateAccount("alice", "alice@mail.example", "secret1", "alice");
			StartGame();
			SignIn("alice", "secret1");
			Popup.Instance.Hide();
			// With this one login, RecurringPopup2 comes first; accepting the buddy popup opens
			// ManageBuddies, and after that nothing is due.
			User.Data.CountLogin();
			Assert.Equal("[RecurringPopup2 popupView]", NextRecurringPopup());
			Assert.Equal("CRUNCH BUDDIES", NextRecurringPopup(view => view.Button1Tapped()));
			Assert.IsType<ManageBuddies>(Current);
			Assert.Null(NextRecurringPopup());
		}

		[Fact]
		public void TheReviewersAccountOnlySeesTheSale()
		{
			PlayFab.PlayFabServer.CreateAccount("testappreview", "review@mail.example", "secret1");
			StartGame();
			SignIn("testappreview", "secret1");
			// This account sees the sale right at sign-in. After the logins and the Level Crunch
			// flag it still gets only the sale, and nothing at all once payments are impossible.
			Assert.Equal("SUPER SALE! | Purchase <b>Infinite category skips</b> today for 50% off!", PopupText);
			Popup.Instance.Hide();
			User.Data.CountLogin();
			User.Data.CountLogin();
			User.Data.LevelCrunchPopupWasShown();
			Assert.Equal("SUPER SALE!", NextRecurringPopup());
			NPBinding.Billing.PaymentsPossible = false;
			Assert.Null(NextRecurringPopup());
		}

		[Fact]
		public void LevelTipsShowOnceOnTheirLevel()
		{
			PlayAsGuest();
			Popup.Instance.Hide();
			Scene.Find<MainMenu>().LevelCrunch();
			Settle();
			LevelSelection levels = Assert.IsType<LevelSelection>(Current);
			LevelCrunchProgress progress = LevelCrunchProgress.Instance;
			LevelCrunchIntroduction tips = Scene.Find<LevelCrunchIntroduction>();
			progress.StartLevel(progress.GetLevelByIndex(4));
			// Level 4 has no tip. Levels 2 and 3 each show their own tip once: Button1 goes on to
			// category selection, and after that MustShow is false for that level.
			Assert.False(tips.MustShow());
			foreach ((int level, string title) in new[] { (2, "DON'T FORGET"), (3, "BONUS LETTERS") })
			{
				progress.StartLevel(progress.GetLevelByIndex(level));
				Assert.True(tips.MustShow());
				screens.Push(tips);
				Settle();
				Assert.StartsWith(title + " | ", PopupText);
				Tap(ShownPopup.Button1Tapped);
				Assert.IsType<CategorySelection>(Current);
				Assert.False(tips.MustShow());
				screens.PopTo(levels);
				Settle();
			}
		}

		[Fact]
		public void PopupGalleryShowsTheNextPopupOnEachSpacePress()
		{
			PlayAsGuest();
			Popup.Instance.Hide();
			Settle();
			string Press(KeyCode key)
			{
				Input.PressKey(key);
				Host.RunFrames(3);
				return PopupText;
			}
			Assert.Equal("WEEKLY BONUS | Similar to a crossword, receive clues related to a theme. Answer at least 3 to get a life!", Press(KeyCode.Space));
			// Only the space bar steps on.
			Press(KeyCode.Escape);
			Assert.Equal("DAILY CHALLENGE | Are you up for a challenge? Win and receive a <b>free life</b>.", Press(KeyCode.Space));
			// Counting the two checked presses, this loop's 143 and the final one, the 146th space
			// press is expected to start with mission 44's description.
			for (int i = 2; i < 145; i++)
			{
				Press(KeyCode.Space);
			}
			Assert.StartsWith(Missions.Instance.At(44).Description(), Press(KeyCode.Space));
		}
	}
}
