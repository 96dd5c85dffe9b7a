using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Example;
using Models;
using Models.Powerups;
using UnityEngine;
using UnityEngine.UI;
using Views;
using Xunit;
using Symbol = Models.PhraseInGameplay.Symbol;

namespace Game.Tests
{
	public class LevelCrunchTests : GameTest
	{
		private static GameplayView View => Scene.Get<GameplayView>(Scene.Find<LevelCrunchGameplay>(), "gameplayView");
		private static PhraseInGameplay Phrase => View.GetPhraseInGameplay();
		private static Keyboard Keys => Scene.Get<Keyboard>(View, "keyboard");
		private static TimeBar Bar => Scene.Get<TimeBar>(View, "timeBar");
		private static LevelCrunchProgress Progress => LevelCrunchProgress.Instance;
		private static string Hidden => new string(Phrase.AllLetters.Where(l => l.CurrentState == Symbol.State.Hidden).Select(l => l.character).ToArray());

		/// <summary>
		/// Signs in as a guest, marks the levels before the given one completed and opens the level
		/// list (the welcome already seen unless told).
		/// </summary>
		private LevelSelection OpenLevels(int level = 1, bool welcomeSeen = true)
		{
			StartGame();
			((SignInOptions)Current).PlayAsGuest();
			Settle();
			CloseUntil(() => PopupText == null);
			if (welcomeSeen)
			{
				User.Data.LevelCrunchPopupWasShown();
			}
			for (int i = 1; i < level; i++)
			{
				User.Data.SaveLevelStats(Progress.GetLevelByIndex(i), true, 1, 600);
			}
			((MainMenu)Current).LevelCrunch();
			Settle();
			return (LevelSelection)Current;
		}

		/// <summary>
		/// Opens the level's world, then the level's overview.
		/// </summary>
		private LevelOverview Select(int level)
		{
			LevelSelection selection = (LevelSelection)Current;
			selection.Expand(Scene.Get<List<WorldItem>>(Scene.Get<WorldListView>(selection, "worldListView"), "items").First(w => w.GetWorld().Contains(level)));
			Settle();
			LevelListView list = Scene.Get<LevelListView>(selection, "levelListView");
			selection.Selected(Scene.Get<List<LevelItem>>(list, "items").First(i => i.GetLevel().Index == level));
			Settle();
			return Scene.Get<LevelOverview>(list, "levelOverview");
		}

		/// <summary>
		/// Plays the level from its overview (at the given stage), passing its tip if one shows.
		/// </summary>
		private CategorySelection ToCategories(int level, int stage = 1)
		{
			LevelOverview overview = Select(level);
			for (int s = 1; s < stage; s++)
			{
				Progress.AdvanceInLevel();
			}
			overview.Play();
			Host.RunUntil(() => !(Current is LevelSelection));
			Settle();
			if (Current is LevelCrunchIntroduction)
			{
				ShownPopup.Button1Tapped();
			}
			return Reach<CategorySelection>();
		}

		/// <summary>
		/// Closes each popup that shows until the condition holds.
		/// </summary>
		private void CloseUntil(Func<bool> done)
		{
			while (Host.RunUntil(() => done() || PopupText != null) && !done())
			{
				ShownPopup.CloseTapped();
				Settle();
			}
		}

		private T Reach<T>() where T : Core.Screen
		{
			Assert.True(Host.RunUntil(() => Current is T));
			Settle();
			return (T)Current;
		}

		/// <summary>
		/// The spin ends (the popup closed if one shows) and the player presses play.
		/// </summary>
		private void Play()
		{
			Scene.Get<CategorySpinner>(Current, "spinner").lastCategoryStop();
			if (PopupText != null)
			{
				ShownPopup.CloseTapped();
				Settle();
			}
			((CategorySelection)Current).Play();
			Settle(0);
		}

		private void Crunch()
		{
			View.CrunchPhrase();
			Assert.True(Host.RunUntil(() => Bar.IsInputPhraseTimerRunning()));
		}

		private void Type(string letters)
		{
			foreach (char c in letters)
			{
				Keys.Letter(c.ToString());
			}
		}

		/// <summary>
		/// Crunches once a letter shows, types the hidden letters and submits.
		/// </summary>
		private void Solve()
		{
			Host.RunUntil(() => Phrase.NumberOfAutocompletedLetters() > 0);
			Crunch();
			Type(Hidden);
			Keys.Submit();
			Settle();
		}

		[Fact]
		public void LevelListLeadsThroughTheWelcomeAndTutorialToTheCategoryScreen()
		{
			LevelSelection selection = OpenLevels(welcomeSeen: false);
			List<WorldItem> worlds = Scene.Get<List<WorldItem>>(Scene.Get<WorldListView>(selection, "worldListView"), "items");
			Assert.False(Shown(worlds[0], "lockImage"));
			Assert.True(Shown(worlds[1], "lockImage"));
			Assert.Equal("0/30", Text(worlds[0], "starRange"));

			LevelOverview overview = Select(1);
			List<LevelItem> items = Scene.Get<List<LevelItem>>(Scene.Get<LevelListView>(selection, "levelListView"), "items");
			Assert.Equal(10, items.Count(i => i.gameObject.activeSelf));
			Assert.False(Shown(items[0], "lockImage"));
			Assert.True(Shown(items[1], "lockImage"));
			Assert.True(overview.gameObject.activeSelf);
			Assert.Equal("1", Text(overview, "levelNumber"));
			Assert.Equal("1,200+", Text(overview, "panelWithoutHighScoreCrunchPointsNeededFor3Stars"));
			Assert.Equal(Missions.Instance.FirstNonCompleted.Description(), Text(overview, "currentMissionDescription"));

			overview.Play();
			Reach<Introduction>();
			Assert.StartsWith("WELCOME TO LEVEL CRUNCH | ", PopupText);
			ShownPopup.Button1Tapped();
			Reach<Tutorial>().PlayPressed();
			Reach<CategorySelection>();
			Assert.Equal(1, Progress.CurrentLevel.Index);
		}

		[Fact]
		public void CategoryScreenSpinsToThePickedPhraseAndSkipsToAnotherCategory()
		{
			OpenLevels();
			CategorySelection categories = ToCategories(1);
			CategorySpinner spinner = Scene.Get<CategorySpinner>(categories, "spinner");
			Phrases.Phrase phrase = GeneralProgress.Instance.CurrentPhrase;
			Assert.Equal("Pancakes", phrase.text);
			List<Phrases.CatSubPair> pairs = Scene.Get<List<Phrases.CatSubPair>>(spinner, "catSubPairs");
			Assert.Equal(10, pairs.Count);
			Assert.DoesNotContain(pairs.Take(9), pair => pair.category == phrase.catSubPair.category);
			spinner.changeCategory10();
			Assert.Equal("Food & Drink", Text(Scene.Get<CategoryDescription>(spinner, "description1"), "category"));
			Assert.Equal("3", Text(categories, "skipsLeft"));
			spinner.lastCategoryStop();
			Settle();
			Assert.Null(PopupText);

			categories.Skip();
			Assert.NotEqual(phrase.catSubPair.category, GeneralProgress.Instance.CurrentPhrase.catSubPair.category);
			Assert.Equal("2", Text(categories, "skipsLeft"));
			spinner.changeCategorySwapB();
			spinner.animationAboutToStop();
			spinner.swapStop();
			Assert.Equal(GeneralProgress.Instance.CurrentPhrase.catSubPair.subCategory, Text(Scene.Get<CategoryDescription>(spinner, "description1"), "subcategory"));

			// With no skips left the skip offers infinite ones; once they are bought it skips.
			User.Data.UseCategorySwap();
			User.Data.UseCategorySwap();
			categories.Skip();
			Settle();
			Assert.Equal("Purchase <b>Infinite Category Skips</b>!  Bonus Category: <b>'Brands'</b>", PopupText);
			NPBinding.Billing.MarkPaid("InfiniteCategorySwaps");
			Phrases.Phrase last = GeneralProgress.Instance.CurrentPhrase;
			ShownPopup.Button1Tapped();
			Settle();
			ShownPopup.CloseTapped();
			Settle();
			Assert.NotSame(last, GeneralProgress.Instance.CurrentPhrase);
			Assert.Equal("", Text(categories, "skipsLeft"));

			categories.Play();
			Settle();
			Assert.IsType<LevelCrunchGameplay>(Current);
			Assert.Equal(GeneralProgress.Instance.CurrentPhrase.catSubPair.category + " - ", Text(View, "category"));

			// The one-time popup shows on the second showing of the screen.
			Solve();
			((LevelWin)Current).Continue();
			Settle();
			Scene.Get<CategorySpinner>(Current, "spinner").lastCategoryStop();
			Assert.StartsWith("NEW CATEGORY? | ", PopupText);
		}

		[Fact]
		public void WithOneCategoryOnTheSpinnerShowsIt()
		{
			OpenLevels();
			User.Data.SetInactiveCategories(Phrases.Instance.Categories.Where(category => category != "Food & Drink").ToList());
			CategorySpinner spinner = Scene.Get<CategorySpinner>(ToCategories(1), "spinner");
			Assert.Equal("Food & Drink", Text(Scene.Get<CategoryDescription>(spinner, "description1"), "category"));
		}

		[Fact]
		public void APhraseIsRevealedCrunchedTypedAndSubmitted()
		{
			OpenLevels();
			ToCategories(1);
			Play();
			Assert.Equal("PANCAKES", Hidden);
			Assert.Equal("1/3", Text(View, "stage"));
			Host.RunSeconds(3.1f);
			Assert.Equal(3, Phrase.NumberOfAutocompletedLetters());

			Crunch();
			Host.RunSeconds(2);
			Assert.Equal(3, Phrase.NumberOfAutocompletedLetters());
			Assert.True(Keys.gameObject.activeSelf);
			Assert.Equal(300f, Scene.Get<RectTransform>(Scene.Get<StarTracker>(View, "starTracker"), "barFill").sizeDelta.x, 0.5f);
			string hidden = Hidden;
			Assert.Equal(17f, Scene.Get<Timer>(Bar, "inputPhraseTimer").TotalTime());

			// A wrong letter is erased; a wrong submit marks the wrong letters and gives 5 s more, once.
			Type("Q");
			Keys.Backspace();
			Assert.Equal(hidden, Hidden);
			Type("Z" + hidden.Substring(1));
			Keys.Submit();
			Settle();
			Assert.IsType<LevelCrunchGameplay>(Current);
			Assert.Equal(22f, Scene.Get<Timer>(Bar, "inputPhraseTimer").TotalTime());
			Symbol wrong = Phrase.AllLetters.First(l => l.typedCharacter == 'Z');
			Assert.True(wrong.IsBlinking());
			Assert.Equal(new Color32(255, 0, 102, 255), (Color32)Scene.Get<GameObject>(SymbolViewOf(wrong), "underscore").GetComponent<Image>().color);
			// A second wrong submit scores the letters right at the first.
			Type("Y");
			Keys.Submit();
			Assert.Equal(22f, Scene.Get<Timer>(Bar, "inputPhraseTimer").TotalTime());
			Assert.Equal(4 * 60, Phrase.Score());

			// The cursor moves by tapping a letter to edit; the right letter wins the stage.
			View.EditLetter(SymbolViewOf(wrong));
			Keys.Backspace();
			Type(hidden.Substring(0, 1));
			Keys.Submit();
			Settle();
			Assert.IsType<LevelWin>(Current);
			// 4 letters right at the first submit make 240, raised to level 1's minimum.
			Assert.Equal("+250", Text(Current, "crunchPoints"));
		}

		[Fact]
		public void PowerupsMarkTheirLettersAndActWhenRevealed()
		{
			OpenLevels(5);
			UnityEngine.Random.InitState(5);
			Select(5).Play();
			Reach<LevelCrunchIntroduction>();
			Assert.StartsWith("WATCH OUT | ", PopupText);
			ShownPopup.Button1Tapped();
			Reach<CategorySelection>();
			Play();
			float start = Time.time;
			// Level 5, stage 1: the faster timer's first showing is on the third letter to appear.
			List<Symbol> order = Phrase.LettersToAutocompleteOnFirstIteration;
			Assert.Equal(new Color32(16, 16, 16, 255), (Color32)Underscore(order[2]).GetComponent<Image>().color);
			Symbol flashing = order[4];
			Scene.Get<PowerupBuilder>(Scene.Get<PowerupSelectorLevelCrunch>(Scene.Find<LevelCrunchGameplay>(), "powerupSelector"), "flashLetterBuilder").SetPowerUpTo(flashing);
			Assert.True(Scene.Get<GameObject>(SymbolViewOf(flashing), "underscoreWithStripes").activeSelf);
			Symbol multiplied = Phrase.AllLetters.First(l => l.ScoreMultiplier() > 1);
			Assert.Equal(multiplied.ScoreMultiplier() == 2 ? new Color32(192, 192, 192, 255) : new Color32(255, 215, 0, 255), (Color32)Underscore(multiplied).GetComponent<Image>().color);

			// One letter a second, then faster once the third shows: 1.5 times the speed.
			Host.RunUntil(() => Phrase.NumberOfAutocompletedLetters() == 3);
			float third = Time.time;
			Assert.Equal(3f, third - start, 0.05f);
			Host.RunUntil(() => Phrase.NumberOfAutocompletedLetters() == 4);
			Assert.Equal(2 / 3f, Time.time - third, 0.05f);
			// The striped letter flashes when its turn comes, then stays hidden.
			Text character = Scene.Get<Text>(SymbolViewOf(flashing), "character");
			Host.RunUntil(() => character.gameObject.activeSelf);
			Assert.Equal(4 / 3f, Time.time - third, 0.05f);
			Assert.Equal(Symbol.State.Hidden, flashing.CurrentState);
			Host.RunSeconds(2.5f);
			Assert.False(character.gameObject.activeSelf);
			Assert.Equal(Symbol.State.Hidden, flashing.CurrentState);

			// The multiplier counts only while its letter is hidden: revealed, it scores once.
			Assert.Equal(1, multiplied.ScoreMultiplier());
			Crunch();
			Type(Hidden);
			Keys.Submit();
			Settle();
			// 2 letters at 60 make 120, raised to the minimum of 150 past level 2.
			Assert.Equal("+150", Text(Current, "crunchPoints"));
		}

		[Fact]
		public void InTheLastStageTheFirstContinueIsFreeAndLaterOnesCostALife()
		{
			OpenLevels();
			ToCategories(1, 3);
			Play();
			GameObject heart = Scene.Get<GameObject>(View, "showMoreLettersPopupViewHeart");
			// The letters run out: the offer shows, free the first time; one more letter appears.
			Assert.True(Host.RunUntil(() => PopupText != null, 400));
			Assert.Contains("showMoreLettersPopupView", PopupText);
			Assert.False(heart.activeSelf);
			Assert.Equal(2, Phrase.NumberOfHiddenLetters());
			ShownPopup.Button1Tapped();
			Host.RunSeconds(2);
			Assert.Equal(1, Phrase.NumberOfHiddenLetters());
			// The bar times that one letter, plus the time to crunch.
			Assert.Equal(Scene.Get<Timer>(View, "showLetterTimer").TotalTime() + 5, Scene.Get<Timer>(Bar, "guessPhraseTimer").TotalTime(), 3);
			Assert.Equal(3, User.Data.Lives());
			Assert.True(User.Data.HasUsedFreeShowMoreLetters());
			// The offer is made once per phrase.
			Reach<LevelLose>();
			((LevelLose)Current).UseLife();
			Reach<CategorySelection>();
			Assert.Equal(2, User.Data.Lives());
			Play();

			// Every letter shown, CRUNCH, nothing typed: the typing time runs out and the offer shows,
			// now for a life; with no lives the store opens, and the offer returns when it closes.
			Host.RunUntil(() => Phrase.NumberOfHiddenLetters() == Phrase.MinLettersHidden());
			Crunch();
			Assert.True(Host.RunUntil(() => PopupText != null, 600));
			Assert.True(heart.activeSelf);
			User.Data.AddLives(-2);
			ShownPopup.Button1Tapped();
			Settle();
			Assert.True(Store.Instance.IsShowing());
			User.Data.AddLives(1);
			Store.Instance.Hide();
			Settle();
			Assert.Contains("showMoreLettersPopupView", PopupText);
			ShownPopup.Button1Tapped();
			Host.RunSeconds(2);
			Assert.Equal(0, User.Data.Lives());
			Assert.Equal(Phrase.MinLettersHidden() - 1, Phrase.NumberOfHiddenLetters());
		}

		[Fact]
		public void TheHeadersStoreButtonShowsTheLivesAndPausesThePhraseWhileTheStoreIsOpen()
		{
			OpenLevels();
			ToCategories(1);
			Play();
			StoreButton button = Current.GetComponentInChildren<StoreButton>();
			Assert.Equal("3", Text(button, "lives"));
			Tap(button.Tapped);
			Assert.True(Store.Instance.IsShowing());
			Host.RunSeconds(5);
			Assert.Equal(0, Phrase.NumberOfAutocompletedLetters());
			Store.Instance.Hide();
			Host.RunSeconds(5);
			Assert.NotEqual(0, Phrase.NumberOfAutocompletedLetters());
		}

		[Fact]
		public void WinningEveryStageCrunchesTheLevelAndUnlocksTheNextWorld()
		{
			LevelSelection selection = OpenLevels(10);
			ToCategories(10);
			for (int stage = 1; stage <= 3; stage++)
			{
				Play();
				Solve();
				LevelWin win = (LevelWin)Current;
				Assert.NotEqual("", Text(win, "title"));
				Assert.Equal("+" + Progress.CrunchPointsMadeThisStage.ToLocalizedString(), Text(win, "crunchPoints"));
				Assert.Equal(stage < 3, Shown(win, "continueButton"));
				if (stage < 3)
				{
					win.Continue();
					Reach<CategorySelection>();
					Assert.Equal(stage + 1, Progress.CurrentStage);
				}
			}
			// After the last stage the win screen moves on by itself.
			int total = Progress.CrunchPointsEarnedSoFarInThisLevel;
			LevelCrunched crunched = Reach<LevelCrunched>();
			// The last level of a world shows the world beaten.
			Assert.Equal("WORLD 1", Text(crunched, "levelTitle") + " " + Text(crunched, "levelNumber"));
			Assert.Equal(total.ToLocalizedString(), Text(crunched, "crunchPoints"));
			Assert.Equal(total.ToLocalizedString(), Text(crunched, "highScore"));
			Assert.Equal(Math.Max(1, Progress.CurrentLevel.StarsFor(total)), Scene.Get<StarsNumber>(crunched, "starsNumber").starsNumber);
			Assert.Equal(11, User.Data.CurrentLevel());
			Assert.True(Shown(crunched, "nextLevelButton"));

			// The next level is in a new world: it unlocks, then the next level's overview opens.
			crunched.NextLevel();
			CloseUntil(() => Current is LevelSelection);
			LevelOverview overview = Scene.Get<LevelOverview>(Scene.Get<LevelListView>(selection, "levelListView"), "levelOverview");
			Assert.True(Host.RunUntil(() => overview.gameObject.activeInHierarchy));
			Settle();
			Assert.Equal("11", Text(overview, "levelNumber"));
			Assert.False(Shown(overview, "inputBlocker"));
			Assert.Equal(11, Progress.CurrentLevel.Index);
			Assert.False(Scene.Get<List<WorldItem>>(Scene.Get<WorldListView>(selection, "worldListView"), "items")[1].GetWorld().IsLocked);
		}

		[Fact]
		public void ALostStageIsPlayedAgainForALifeOrFromTheStartOrLeft()
		{
			OpenLevels();
			ToCategories(1, 2);
			Play();
			// The letters run out before the last stage: no offer, the phrase completes, the stage is lost.
			LevelLose lose = Reach<LevelLose>();
			Assert.Equal("", Hidden);
			Assert.Equal("2/3", Text(lose, "stage"));
			Assert.True(Shown(lose, "useLife"));
			lose.UseLife();
			Reach<CategorySelection>();
			Assert.Equal(2, User.Data.Lives());
			Assert.Equal(2, Progress.CurrentStage);

			// The typing time runs out after CRUNCH: lost again; starting over goes back to stage 1.
			Play();
			Host.RunUntil(() => Phrase.NumberOfAutocompletedLetters() > 0);
			Crunch();
			Type("X");
			Reach<LevelLose>();
			lose.StartOver();
			Reach<CategorySelection>();
			Assert.Equal(1, Progress.CurrentStage);

			// Replaying the stage costs a life and starts the phrase again.
			Play();
			Host.RunSeconds(2.1f);
			Scene.Find<LevelCrunchGameplay>().Replay();
			Settle(0);
			Assert.Equal(1, User.Data.Lives());
			Assert.Equal(0, Phrase.NumberOfAutocompletedLetters());
			Reach<LevelLose>();
			Assert.False(Shown(lose, "useLife"));
			lose.GoBackRequested();
			Reach<LevelSelection>();
		}

		[Fact]
		public void BlanksRiseWithTheStepUpAndWholePhrasesAreTypedInTimeForTheirLength()
		{
			StartGame();
			LevelCrunchParameters parameters = LevelCrunchParameters.Instance;
			// Level 1's stage 3 is difficulty 3, raised by the player's step-up, never below 1.
			Assert.Equal(4, parameters.LettersLeftBlank(1, 3, 12, 2));
			Assert.Equal(1, parameters.DifficultyNumberFor(1, 1, -2));

			// Ten letters typed whole take 18 s (ten left blank would take 21 s).
			PhraseView view = Scene.Get<PhraseView>(View, "phraseView");
			Models.Settings.Instance.TypeFullPhrasesEnabled = true;
			view.Initialize(new Phrases.Phrase("ABCDEFGHIJ", null), 0);
			Bar.Initialize(null, null, null, view);
			Bar.CrunchPhrase();
			Assert.Equal(18f, Scene.Get<Timer>(Bar, "inputPhraseTimer").TotalTime());
		}

		[Fact]
		public void ScoresAndStarsFollowTheTables()
		{
			// A stage of level 2 won with 5 letters at 60 scores the level's minimum of 330 (250 on
			// level 1, 150 after).
			OpenLevels(2);
			ToCategories(2);
			Play();
			Host.RunUntil(() => Phrase.NumberOfHiddenLetters() == 5);
			Crunch();
			Type(Hidden);
			Keys.Submit();
			Settle();
			Assert.Equal("+330", Text(Current, "crunchPoints"));

			// Past the table's last row every length scores as its last.
			Assert.Equal(30, ScoringParameters.Instance.PointsPerLetterSolvedForPhraseLength(90));
			// Each hidden letter scores the points for the phrase's letter count, times its multiplier.
			PhraseInGameplay phrase = PhraseInGameplay.From("Toy Story", 0);
			phrase.AllLetters[0].MultiplyScoreBy(3);
			Assert.Equal((7 + 3) * 60, phrase.Score());

			Level one = Progress.GetLevelByIndex(1);
			Assert.Equal(new[] { 1, 3 }, new[] { 600, 1200 }.Select(one.StarsFor));
			// A device whose decimal separator is a comma reads "1.5k" as 1500 too.
			OnAGermanDevice(() => LevelCrunchParameters.Instance.LoadFrom(new CSV("Level\tNotes\tStars\tDifficulty\tStages\tNumbers\nLevel 1\t\t1.5k,3k,4500\t1-5\t3\t1,2,3", 6, 1, '\t')));
			Assert.Equal(new[] { 1500, 3000, 4500 }, Enumerable.Range(0, 3).Select(one.PointsForStars));
		}

		[Fact]
		public void TheContinueIsOfferedInTheLastStagesOfLevelsOfThreeStagesOrMore()
		{
			OpenLevels();
			ToCategories(1);
			// Levels 2 to 7 of as many stages, each leaving two letters of "Pancakes" blank, and
			// level 8 whose last stage leaves one, no more than a continue shows.
			LevelCrunchParameters.Instance.LoadFrom(new CSV("Level\tNotes\tStars\tDifficulty\tStages\tNumbers\n" + string.Join("\n", Enumerable.Range(2, 6).Select(n => "Level " + n + "\t\t1,2,3\t1-5\t" + n + "\t" + string.Join(",", Enumerable.Repeat(3, n)))) + "\nLevel 8\t\t1,2,3\t1-5\t3\t3,3,1", 6, 1, '\t'));
			string offered = "";
			foreach ((int level, int stage) in new[] { (2, 2), (4, 3), (5, 3), (6, 3), (6, 4), (7, 4), (8, 3) })
			{
				Progress.StartLevel(Progress.GetLevelByIndex(level));
				for (int s = 1; s < stage; s++)
				{
					Progress.AdvanceInLevel();
				}
				Play();
				Assert.True(Host.RunUntil(() => PopupText != null || Current is LevelLose));
				if (PopupText != null)
				{
					offered += level + "/" + stage + " ";
					ShownPopup.Button2Tapped();
				}
				LevelCrunchParameters.Instance.SetNextPhrase("Pancakes");
				Reach<LevelLose>().StartOver();
				Reach<CategorySelection>();
			}
			Assert.Equal("4/3 6/4 7/4 ", offered);
		}

		[Fact]
		public void TheFirstMultiplierFallsOnAShuffledLetterAndNoMoreThanThreeDoubleLettersUntilThreeTripleOnes()
		{
			StartGame();
			PhraseView view = Scene.Get<PhraseView>(View, "phraseView");
			PowerupBuilder builder = Scene.Get<PowerupBuilder>(Scene.Get<PowerupSelectorLevelCrunch>(Scene.Find<LevelCrunchGameplay>(), "powerupSelector"), "scoreMultiplierBuilder");
			// The same reveal order of "Toy Story" with ten seeds for the pick: its one multiplier
			// falls on more than one letter.
			HashSet<int> picked = new HashSet<int>();
			for (int seed = 0; seed < 10; seed++)
			{
				UnityEngine.Random.InitState(1);
				view.Initialize(new Phrases.Phrase("Toy Story", null), 0);
				UnityEngine.Random.InitState(seed);
				builder.PickLetterFrom(view.GetPhraseInGameplay());
				picked.Add(view.GetPhraseInGameplay().AllLetters.Single(l => l.ScoreMultiplier() > 1).position);
			}
			Assert.True(picked.Count > 1);

			// With this seed four of the five letters draw a double: the fourth gets a triple.
			UnityEngine.Random.InitState(3);
			view.Initialize(new Phrases.Phrase("Chicken Tikka Masala Whole Wheat Bread", null), 4);
			Assert.True(builder.PickLetterFrom(view.GetPhraseInGameplay()));
			Assert.Equal(3, view.GetPhraseInGameplay().AllLetters.Count(l => l.ScoreMultiplier() == 2));
		}

		[Fact]
		public void AQueuedPhraseIsServedIfItStillExists()
		{
			OpenLevels();
			LevelCrunchParameters.Instance.SetNextPhrase("A phrase no longer served");
			ToCategories(1);
			Assert.Equal("Pancakes", GeneralProgress.Instance.CurrentPhrase.text);
			Assert.False(User.Data.IsLevelCrunchNextPhraseSet());
			LevelCrunchParameters.Instance.SetNextPhrase("the beatles");
			Assert.Equal("The Beatles", LevelCrunchParameters.Instance.PickRandomPhrase(null, 1, 1, false).text);
		}

		private static GameObject Underscore(Symbol symbol)
		{
			return Scene.Get<GameObject>(SymbolViewOf(symbol), "underscore");
		}

		private static SymbolView SymbolViewOf(Symbol symbol)
		{
			return View.GetComponentsInChildren<SymbolView>().First(view => view.Model == symbol);
		}
	}
}
