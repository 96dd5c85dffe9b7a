/*
 * Plays Time Crunch from a guest's main menu. A shared base class supplies the steps: closing
 * popups, restarting, stopping the category spin, solving a phrase by typing its hidden letters,
 * and letting the time run out. The tests follow a run from the welcome and tutorial through wins,
 * losses, lives and the lives cap, sharing from the loss screen and starting over. They then check
 * saving and resuming a run, including an older save format.
 */
using System;
using System.Linq;
using Core;
using Example;
using Models;
using SecPlayerPrefs;
using UnityEngine;
using Views;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The player's steps shared by the Time Crunch and Daily Challenge tests.
	/// </summary>
	public abstract class PlayTest : GameTest
	{
		protected MainMenu Menu()
		{
			// Closes popups one at a time until none shows, since a login can raise several.
			while (PopupText != null)
			{
				Tap(ShownPopup.CloseTapped);
			}
			return (MainMenu)Current;
		}

		protected MainMenu Restarted()
		{
			RestartGame();
			return Menu();
		}

		protected MainMenu Guest()
		{
			StartGame();
			Tap(((SignInOptions)Current).PlayAsGuest);
			return Menu();
		}

		/// <summary>
		/// The category spin stops (its animation's event), then the player taps Play.
		/// </summary>
		protected void Spin()
		{
			// Calls the spinner's stop event directly instead of waiting for the animation; a
			// new-category offer is declined by closing it.
			Scene.Get<CategorySpinner>(Current, "spinner").lastCategoryStop();
			if (PopupText != null && PopupText.StartsWith("NEW CATEGORY?"))
			{
				Tap(ShownPopup.CloseTapped);
			}
			Tap(((CategorySelection)Current).Play);
		}

		protected GameplayView View
		{
			get { return Scene.Get<GameplayView>(Current, "gameplayView"); }
		}

		/// <summary>
		/// Crunches at the first letter shown and types the hidden letters on the keyboard.
		/// </summary>
		protected void Solve()
		{
			GameplayView view = View;
			// The crunch button becomes interactable once the first letter shows.
			Host.RunUntil(() => Scene.Get<CrunchPhraseButton>(view, "crunchPhraseButtonIphone").IsInteractable());
			view.CrunchPhrase();
			Keyboard keyboard = Scene.Get<Keyboard>(view, "keyboardIphone");
			// Waits until the keyboard is open and its input blocker is gone before typing.
			Host.RunUntil(() => keyboard.IsOpen() && !Scene.Get<GameObject>(keyboard, "inputBlocker").activeSelf);
			// The hidden letters are collected into a list before any of them is typed.
			foreach (PhraseInGameplay.Symbol letter in view.GetPhraseInGameplay().Symbols().Where(s => s.SymbolType == PhraseInGameplay.Symbol.Type.Letter && s.CurrentState == PhraseInGameplay.Symbol.State.Hidden).ToList())
			{
				keyboard.Letter(letter.character.ToString());
			}
			Tap(keyboard.Submit);
		}

		/// <summary>
		/// The player lets the time run out.
		/// </summary>
		protected void TimeOut()
		{
			Core.Screen gameplay = Current;
			// Runs up to 6000 frames, until any screen replaces the gameplay screen.
			Host.RunUntil(() => Current != gameplay, 6000);
			Settle();
		}
	}

	public class TimeCrunchTests : PlayTest
	{
		private TimeCrunchProgress Progress
		{
			get { return TimeCrunchProgress.Instance; }
		}

		/// <summary>
		/// The first Time Crunch: the welcome, its tutorial, then the category screen.
		/// </summary>
		private void Welcome(MainMenu menu)
		{
			Tap(menu.TimeCrunch);
			Assert.StartsWith("WELCOME TO TIME CRUNCH | In Time Crunch, each stage", PopupText);
			Tap(ShownPopup.Button1Tapped);
			Assert.True(Shown(Current, "playButton"));
			Tap(((Tutorial)Current).PlayPressed);
			Assert.IsType<CategorySelection>(Current);
		}

		private void UseLifeAndLose(StageLose lose)
		{
			Tap(lose.UseLife);
			Spin();
			Assert.Equal("2", Text(View, "stage"));
			TimeOut();
		}

		[Fact]
		public void TimeCrunchGoesFromTheWelcomeThroughWinsLivesAndLosses()
		{
			MainMenu menu = Guest();
			Welcome(menu);
			Spin();
			Solve();
			StageWin win = Assert.IsType<StageWin>(Current);
			int points = Progress.CrunchPointsEarnedSoFar;
			// A first stage earns at least 150 points, which the win screen shows localized and
			// prefixed with a plus sign.
			Assert.True(points >= 150);
			Assert.Equal("+" + points.ToLocalizedString(), Text(win, "crunchPoints"));

			Tap(win.Continue);
			Spin();
			TimeOut();
			StageLose lose = Assert.IsType<StageLose>(Current);
			Assert.Equal("2", Text(lose, "stage"));
			Assert.Equal(points.ToLocalizedString(), Text(lose, "highScore"));
			Assert.True(Shown(lose, "continueButton"));
			Assert.True(Shown(lose, "shareButton"));
			Assert.False(Shown(lose, "startOverButton"));
			// The loss counts one Time Crunch play.
			Assert.Equal(1, User.Data.CrunchIqTimeCrunchPlays());

			UseLifeAndLose(lose);
			Assert.Null(PopupText);
			// The second life used reaches the cap of two, and the max-lives popup shows two
			// seconds later.
			UseLifeAndLose(lose);
			Host.RunSeconds(2);
			Assert.StartsWith("MAX LIVES USED | You are able to use up to <b>2 lives</b>", PopupText);
			Tap(ShownPopup.CloseTapped);
			// The starting 3 lives less the two used leave 1.
			Assert.Equal(1, User.Data.Lives());
			Assert.False(Shown(lose, "continueButton"));
			Assert.True(Shown(lose, "maximumLivesUsed"));

			NPBinding.AddressBook.Contacts.Add(new VoxelBusters.NativePlugins.AddressBookContact("Ann", "Lee", "+1 650 253 0000"));
			Tap(lose.ShareScore);
			Assert.IsType<SelectContacts>(Current);
			// Popping the picker returns to the loss screen with no popup.
			Tap(() => screens.Pop());
			Assert.Same(lose, Current);
			Assert.Null(PopupText);

			Tap(lose.Menu);
			Assert.Same(menu, Current);
			Tap(menu.TimeCrunch);
			Spin();
			TimeOut();
			// The loss in a new run after the capped one offers Start Over instead of Continue.
			Assert.True(Shown(lose, "startOverButton"));
			Assert.False(Shown(lose, "continueButton"));
			Tap(lose.StartOver);
			Spin();
			Solve();
			int more = Progress.CrunchPointsEarnedSoFar;
			Tap(((StageWin)Current).MainMenu);
			Assert.Same(menu, Current);
			// Returning to the menu after a win keeps no save. Both runs' points add up, and the
			// high score is the larger of the two.
			Assert.False(Progress.HasSavedProgress());
			Assert.Equal(points + more, User.Data.CrunchPoints());
			Assert.Equal(Math.Max(points, more), User.Data.HighScore());
		}

		[Fact]
		public void ASavedGameResumesAtItsStageAndPhraseOrIsDeleted()
		{
			MainMenu menu = Guest();
			Welcome(menu);
			Spin();
			Solve();
			int points = Progress.CrunchPointsEarnedSoFar;

			// Saved at the win, without the solved phrase: the next stage starts on the category screen.
			menu = Restarted();
			Tap(menu.TimeCrunch);
			Assert.Equal("SAVED GAME | Do you want to continue?", PopupText);
			Tap(ShownPopup.Button1Tapped);
			Spin();
			// The phrase picked at stage 2 is kept with the saved run.
			string phrase = GeneralProgress.Instance.CurrentPhrase.text;

			// Saved with the phrase picked: the game goes on with it.
			menu = Restarted();
			Tap(menu.TimeCrunch);
			Tap(ShownPopup.Button1Tapped);
			Assert.IsType<TimeCrunchGameplay>(Current);
			Assert.Equal("2", Text(View, "stage"));
			Assert.Equal(points.ToLocalizedString(), Text(View, "points"));
			Assert.Equal(phrase, GeneralProgress.Instance.CurrentPhrase.text);

			Tap(((TimeCrunchGameplay)Current).GoBackRequested);
			Assert.Equal("Do you wish to exit?", PopupText);
			// Button 2 of the exit question leaves to the menu.
			Tap(ShownPopup.Button2Tapped);
			Assert.Same(menu, Current);

			// An older save (no Crunch IQ flag, a phrase no longer in the game) loads once; No drops it.
			string key = PersistenceManager.Instance.GetUserKey("saved-timecrunch-game");
			string older = "{\"currentStage\":4,\"totalLives\":2,\"currentLife\":1,\"crunchPointsEarnedThisStage\":0,\"crunchPointsEarnedSoFar\":900,\"hasMadeHighScore\":false,\"hasJustUsedALife\":false,\"currentPhrase\":\"No Such Phrase\"}";
			SecurePlayerPrefs.SetString(key, older);
			// The older record loads its stage and points, but its phrase is not found, and
			// afterwards no saved progress is reported.
			Progress.LoadProgress();
			Assert.Equal(4, Progress.CurrentStage);
			Assert.Equal(900, Progress.CrunchPointsEarnedSoFar);
			Assert.False(Progress.HasPhrase());
			Assert.False(Progress.HasSavedProgress());

			SecurePlayerPrefs.SetString(key, older);
			Tap(menu.TimeCrunch);
			// Button 2 of the saved-game popup discards the save, so play restarts at stage 1 with
			// no points.
			Tap(ShownPopup.Button2Tapped);
			Assert.IsType<CategorySelection>(Current);
			Assert.Equal(1, Progress.CurrentStage);
			Assert.Equal(0, Progress.CrunchPointsEarnedSoFar);
		}
	}
}
