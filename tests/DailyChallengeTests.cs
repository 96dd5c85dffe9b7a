/*
 * Plays the Daily Challenge through the menu and checks its rules. These cover five stages, the
 * day's category, one play per local date, per-stage difficulty, the lives won, and the bonus
 * content read from /bonuscontent.csv. Expected titles and categories depend on today's day of the
 * week, and Sunday's weekly bonus changes what several tests expect. Bonus files are built from
 * header and Row and put on web before the guest session starts, because the file is requested
 * when the session begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Example;
using Models;
using UnityEngine;
using UnityEngine.UI;
using Views;
using Xunit;

namespace Game.Tests
{
	public class DailyChallengeTests : PlayTest
	{
		/// <summary>
		/// Indexed by (int)DayOfWeek, so Sunday is 0 and Saturday is 6. Index 0 is the Sunday
		/// weekly bonus.
		/// </summary>
		private static readonly string[] titles = { "WEEKLY BONUS", "MOVIE MONDAY", "TRAVEL TUESDAY", "WORDY WEDNESDAY", "TV THURSDAY", "FOODIE FRIDAY", "SONG SATURDAY" };
		private static readonly string[] categories = { "Movies", "Movies", "Geography", "Phrase", "TV", "Food & Drink", "Music" };
		/// <summary>
		/// Read once, when the class is first used.
		/// </summary>
		private static readonly bool sunday = DateTime.Now.DayOfWeek == DayOfWeek.Sunday;

		private const string header = "Date,Theme,Clue 1,Answer 1,Clue 2,Answer 2,Clue 3,Answer 3,Clue 4,Answer 4,Clue 5,Answer 5\n";

		private static string Date(DateTime date)
		{
			// Month/day/year with no zero padding. The bonus file and the last-play key both use
			// this form.
			return date.Month + "/" + date.Day + "/" + date.Year;
		}

		private static string Row(DateTime date, string theme)
		{
			// Five clue/answer pairs. The fourth clue is quoted because it holds a comma, and it
			// must come back as one field.
			return Date(date) + "," + theme + ",Planet,Saturn,Galaxy,Milky Way,Space Object,Black Hole,\"Event, Historic\",Moon Landing,Star,North Star\n";
		}

		private static DailyChallengeProgress Progress
		{
			get { return DailyChallengeProgress.Instance; }
		}

		private static bool CanPlay(MainMenu menu)
		{
			return Scene.Get<Button>(menu, "dailyChallengeButton").interactable;
		}

		/// <summary>
		/// The menu's Daily Challenge: the regular day's introduction, Play, then the category screen.
		/// </summary>
		private void Begin(MainMenu menu, bool weeklyBonus = false)
		{
			Tap(menu.DailyChallenge);
			// On the weekly bonus day the introduction popup does not appear.
			if (!weeklyBonus)
			{
				Assert.Equal(titles[(int)DateTime.Now.DayOfWeek] + " | Beat at least 3 stages to win a life!", PopupText);
				Tap(ShownPopup.Button1Tapped);
			}
			Assert.IsType<CategorySelection>(Current);
		}

		[Fact]
		public void TheChallengePlaysFiveStagesOfTheDaysCategoryOnceADay()
		{
			MainMenu menu = Guest();
			// The button stays disabled until the Time Crunch popup has been shown. Leaving
			// Settings and returning refreshes it.
			Assert.False(CanPlay(menu));
			User.Data.TimeCrunchPopupWasShown();
			Tap(menu.Settings);
			Tap(() => screens.Pop());
			Assert.True(CanPlay(menu));

			Begin(menu);
			List<string> played = new List<string>();
			for (int stage = 1; stage <= 5; stage++)
			{
				Spin();
				Assert.Equal(stage + "/5", Text(View, "stage"));
				played.Add(GeneralProgress.Instance.CurrentPhrase.catSubPair.category);
				// Three wins and two timeouts: the three wins earn the life.
				if (stage <= 3)
				{
					Solve();
				}
				else
				{
					TimeOut();
				}
			}
			// The day's category, or on Sundays a different one each stage.
			Assert.Equal(sunday ? played.Distinct() : Enumerable.Repeat(categories[(int)DateTime.Now.DayOfWeek], 5), played);
			EndDailyChallenge end = Assert.IsType<EndDailyChallenge>(Current);
			// At least 150 points are earned per win.
			Assert.True(Progress.CrunchPointsEarnedSoFar >= 3 * 150);
			Assert.Equal("+" + Progress.CrunchPointsEarnedSoFar.ToLocalizedString(), Text(end, "crunchPoints"));
			Assert.True(Shown(end, "heart"));
			Assert.Equal("+1", Text(end, "heartText"));
			Assert.True(Shown(end, "messageNoBonus"));
			// The guest's 3 starting lives plus the one won give 4.
			Assert.Equal(4, User.Data.Lives());
			Assert.Equal(1, User.Data.CrunchIqDailyChallengePlays());

			Host.RunSeconds(3);
			Tap(end.MainMenu);
			Assert.Same(menu, Menu());
			Assert.False(CanPlay(menu));
			// Thirty seconds later, and again after a relaunch, the challenge stays closed for the
			// rest of the day.
			Host.RunSeconds(30);
			Assert.False(CanPlay(Restarted()));
		}

		[Fact]
		public void TheBonusFilePutsItsThemeAndPairsOnTheStages()
		{
			// Two rows are dated today. The later one, Space Week, is the one used, and tomorrow's
			// row is ignored.
			web.Put("/bonuscontent.csv", header + Row(DateTime.Now, "Old Theme") + Row(DateTime.Now, "Space Week") + Row(DateTime.Now.AddDays(1), "Tomorrow"));
			MainMenu menu = Guest();
			Assert.Contains(web.Requests, request => request.Path == "/bonuscontent.csv");

			Begin(menu, sunday);
			string[] clues = { "Planet", "Galaxy", "Space Object", "Event, Historic", "Star" };
			string[] answers = { "SATURN", "MILKY WAY", "BLACK HOLE", "MOON LANDING", "NORTH STAR" };
			for (int stage = 0; stage < 5; stage++)
			{
				Spin();
				// The theme is shown as the category followed by " - ", the clue as the
				// subcategory, and the answer in capitals.
				Assert.Equal("Space Week - ", Text(View, "category"));
				Assert.Equal(clues[stage], Text(View, "subCategory"));
				Assert.Equal(answers[stage], new string(View.GetPhraseInGameplay().Symbols().Select(symbol => symbol.character).ToArray()));
				Solve();
			}
			EndDailyChallenge end = Assert.IsType<EndDailyChallenge>(Current);
			Assert.Equal(sunday, Shown(end, "messageBonus"));
			Assert.Equal(sunday ? "+2" : "+1", Text(end, "heartText"));
		}

		[Fact]
		public void TheChallengeOpensAgainOnceTheLocalDateHasChanged()
		{
			Guest();
			DateTime today = DateTime.Today;
			// A later day, month or year; not a date ahead.
			foreach ((DateTime lastPlay, bool open) in new[] { (today.AddDays(-1), true), (today.AddDays(-today.Day), true), (today.AddDays(-today.DayOfYear), true), (today.AddDays(1), false) })
			{
				PersistenceManager.Instance.SetString("daily-challenge-last-play-date", Date(lastPlay));
				Assert.Equal(open, User.Instance.CanPlayDailyChallenge());
			}
		}

		[Fact]
		public void EachStageHasItsDifficulty()
		{
			Guest();
			Progress.NewGame();
			// The expected difficulty number for each stage. Twenty picks per stage must fall
			// between that stage's easiest value and five above it.
			int[] difficulties = { 5, 6, 7, 9, 10 };
			int[] easiest = { 3, 3, 4, 5, 5 };
			for (int stage = 1; stage <= 5; stage++)
			{
				Assert.Equal(difficulties[stage - 1], Progress.DifficultyNumberForCurrentStage());
				for (int i = 0; i < 20; i++)
				{
					Assert.InRange(Phrases.Instance.DifficultyOf(DailyChallengeParameters.Instance.PickRandomPhrase(stage)), easiest[stage - 1], easiest[stage - 1] + 5);
				}
				Progress.Advance();
			}
		}

		[Fact]
		public void LivesAreEarnedForThreeWinsNotForCrossingFiftyThousandPoints()
		{
			Guest();
			// Stored Time Crunch points of 49,800 put the player just under the 50,000 mark.
			User.Data.SaveTimeCrunchStageWonStats(1, 49800);
			GeneralProgress.Instance.CurrentPhrase = Phrases.Instance.FromString("Rhode Island");
			CrunchPointsBonus bonus = CrunchPointsBonus.Instance;
			int lives = User.Data.Lives();
			List<bool> given = new List<bool>();
			// Plays a fresh five-stage game with the first wins stages won for points each. After
			// each win it records whether the points bonus was given.
			void Play(int wins, int points)
			{
				given.Clear();
				Progress.NewGame();
				for (int stage = 1; stage <= 5; stage++)
				{
					if (stage <= wins)
					{
						Progress.StageWon(points);
						given.Add(bonus.HasGivenBonus());
					}
					else
					{
						Progress.StageLost();
					}
					if (stage < 5)
					{
						Progress.Advance();
					}
				}
			}

			// Two wins earn no life.
			Play(2, 50);
			Assert.Equal(0, Progress.LivesEarned);
			Assert.Equal(lives, User.Data.Lives());

			// The stored 49,800 holds no Daily Challenge points: this game's 450 cross no mark.
			Play(3, 150);
			Assert.Equal(new[] { false, false, false }, given);
			Assert.Equal(1, Progress.LivesEarned);
			Assert.Equal(lives + 1, User.Data.Lives());
		}

		[Fact]
		public void ABadRowDropsTheWholeBonusFile()
		{
			// The second row uses dashes instead of slashes, and today's valid row is then not
			// used either.
			web.Put("/bonuscontent.csv", header + Row(DateTime.Now, "Space Week") + Row(DateTime.Now.AddDays(-1), "Yesterday").Replace("/", "-"));
			Guest();
			Assert.False(DailyChallengeBonusData.Instance.HasEntryForToday());
		}
	}
}
