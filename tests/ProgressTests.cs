/*
 * Tests how a level's results and points reach leaderboards, achievements, Crunch IQ, free lives,
 * the stats screen and the events sent through Tapjoy. Levels are played with LevelPlayTest's
 * PlayLevel, and some tests call the models directly to trace thresholds, caps and rounding.
 * Reports to game services go out over the next frames, which is why each test runs frames before
 * it reads ReportedScores or ReportedProgress. Game services count the local user as signed in
 * only where a test sets IsAuthenticated.
 */
using System.Linq;
using Example;
using Models;
using TapjoyUnity;
using UnityEngine;
using Views;
using Xunit;

namespace Game.Tests
{
	public class ProgressTests : LevelPlayTest
	{
		[Fact]
		public void ALevelsResultsReachTheLeaderboardsAndAchievements()
		{
			PlayAsGuest();
			NPBinding.GameServices.LocalUser.IsAuthenticated = true;
			// Three stages of 400 give 1200 points and 3 stars, and HomeRun is the only
			// achievement reported.
			PlayLevel(1, 400);
			User.Data.SetHighScore(2500);
			User.Data.IncrementCorrectAnswersOnDailyChallenge();
			Host.RunFrames(2);

			var scores = NPBinding.GameServices.ReportedScores;
			Assert.Contains(("Level", 1L), scores);
			Assert.Contains(("TotalStars", 3L), scores);
			Assert.Contains(("CrunchPoints", 1200L), scores);
			Assert.Contains(("Highscore", 2500L), scores);
			Assert.Contains(("DailyCrunchTotal", 1L), scores);
			Assert.Equal(new[] { "HomeRun" }, NPBinding.GameServices.ReportedProgress.Select(p => p.Id));
		}

		[Fact]
		public void AchievementsAreReportedAtTheirThresholdsUntilConfirmed()
		{
			PlayAsGuest();
			var reported = NPBinding.GameServices.ReportedProgress;
			NPBinding.GameServices.LocalUser.IsAuthenticated = true;
			// One crunch is expected to report every threshold it passes at once, in the listed
			// order.
			Achievements.Instance.LevelCrunched(Level(10), true, 5200, 1000000, 2, 100);
			Host.RunFrames(2);
			Assert.Equal(new[] { "BeatWorld1", "3kLevelCruncher", "4kLevelCruncher", "5kLevelCruncher", "100xAllStar", "CrunchNovice", "CrunchCaptain" }, reported.Select(p => p.Id));

			// Confirmed ones are not sent again; the streak one needs five, once confirmed not six.
			reported.Clear();
			for (int i = 0; i < 5; i++)
			{
				User.Data.IncreaseLevelsBeatInARow();
			}
			// This crunch repeats the earlier values, and none of the earlier ids come back; only
			// OnARoll is new after the five-win streak.
			Achievements.Instance.LevelCrunched(Level(10), true, 5200, 1000000, 2, 100);
			Host.RunFrames(2);
			User.Data.IncreaseLevelsBeatInARow();
			Achievements.Instance.LevelCrunched(Level(9), true, 100, 1000000, 1, 100);
			Host.RunFrames(2);
			Assert.Equal(new[] { "OnARoll" }, reported.Select(p => p.Id));

			// Not signed in, a report fails and is sent again next time; only exact stages count.
			reported.Clear();
			NPBinding.GameServices.LocalUser.IsAuthenticated = false;
			// Stage 10 reports PhraseApprentice while signed out, and the report fails. A loss
			// adds nothing, and the win of stage 11, which isn't a threshold, sends it again.
			Achievements.Instance.TimeCrunchStageWon(10);
			Host.RunFrames(2);
			Achievements.Instance.TimeCrunchStageLost(10);
			Achievements.Instance.TimeCrunchStageWon(11);
			Host.RunFrames(2);
			Assert.Equal(new[] { "PhraseApprentice", "PhraseApprentice" }, reported.Select(p => p.Id));
		}

		[Fact]
		public void ANewCrunchIqRangeShowsItsPopupOnceAndTheIconAndScreenShowTheScore()
		{
			PlayAsGuest();
			// Trace: 69000 plus the 1500 for a World 1 level gives 70500, which rounds to 70 and
			// crosses 69500 into Crunch Novice.
			User.Data.SetCrunchIqPoints(69000);
			((MainMenu)Current).LevelCrunch();
			Settle();

			PlayLevel(1, 300);
			ShowLevelCrunched();
			Assert.Equal("BRAINY! | Your Crunch IQ has increased!  You are now a <b>Crunch Novice</b>.", PopupText);
			ClosePopup();
			Assert.Null(PopupText);
			Scene.Find<LevelCrunched>().MainMenu();
			Settle();
			Assert.IsType<MainMenu>(Current);
			Assert.Null(PopupText);

			CrunchIqIcon icon = Current.GetComponentInChildren<CrunchIqIcon>();
			Assert.Equal("70", Text(icon, "number"));
			icon.Pressed();
			Settle();
			Assert.IsType<Views.CrunchIQ>(Current);
			Assert.Equal("70", Text(Current, "number"));
			Assert.Equal("CRUNCH NOVICE", Text(Current, "range"));
		}

		[Fact]
		public void CrunchIqAwardsFollowTheTableUpToTheCapAndRangesChangeAtTheRoundedEdges()
		{
			PlayAsGuest();
			Models.CrunchIQ iq = Models.CrunchIQ.Instance;
			UserData data = User.Data;
			// Returns how many Crunch IQ points the action added.
			System.Func<System.Action, int> gain = play => { int before = data.CrunchIqPoints(); play(); return data.CrunchIqPoints() - before; };

			Assert.Equal(50000, data.CrunchIqPoints());
			// World 2 isn't part of this list; the awards fall from 1500 for World 1 to 100 for
			// World 9.
			Assert.Equal(new[] { 1500, 700, 600, 400, 300, 250, 200, 100 }, new[] { 1, 3, 4, 5, 6, 7, 8, 9 }.Select(world => gain(() => iq.LevelBeat(world))));
			Assert.Equal(new[] { 2000, 1000, 1000 }, new[] { 1, 4, 30 }.Select(plays => gain(() => { for (int i = 0; i < plays; i++) iq.PlayedTimeCrunch(); })));
			Assert.Equal(new[] { 2000, 1000, 4000 }, new[] { 1, 4, 105 }.Select(plays => gain(() => { for (int i = 0; i < plays; i++) iq.PlayedDailyChallenge(); })));
			// 1 + 4 + 30 = 35 Time Crunch plays leave the counter at 25, and 1 + 4 + 105 = 110
			// daily plays leave it at 100, so both counters stop at a cap.
			Assert.Equal((25, 100), (data.CrunchIqTimeCrunchPlays(), data.CrunchIqDailyChallengePlays()));
			Assert.Equal(1000, gain(() => iq.ReachedCrunchPoints(99999, 100000)));
			// A jump from 100 to 5,000,000 still gives a single 1000, and going from 100000 to
			// 999999 gives nothing.
			Assert.Equal(1000, gain(() => iq.ReachedCrunchPoints(100, 5000000)));
			Assert.Equal(0, gain(() => iq.ReachedCrunchPoints(100000, 999999)));

			data.SetCrunchIqPoints(174500);
			// 174500 + 1500 is clipped to the 175000 cap, and later gains add nothing.
			iq.LevelBeat(1);
			Assert.Equal(175000, data.CrunchIqPoints());
			Assert.Equal(0, gain(() => iq.LevelBeat(1)));

			foreach (var (points, rounded, range) in new[] { (69499, 69, "Crunch Trainee"), (99500, 100, "Crunch Expert"), (119500, 120, "Crunch Master"), (139500, 140, "Crunch Genius") })
			{
				data.SetCrunchIqPoints(points);
				// Rounding goes half up: 69499 is 69 and 99500 is 100, and each range starts at a
				// rounded edge.
				Assert.Equal((rounded, range), (iq.RoundedPoints, iq.Range()));
			}

			// A gain within the range raises no popup flag.
			data.DeleteNewCrunchIqRangeReachedFlag();
			// World 8 adds 200 to 139500; 139700 still rounds into Crunch Genius, so no flag is
			// raised.
			iq.LevelBeat(8);
			Assert.False(data.WasNewCrunchIqRangeReached());
		}

		[Fact]
		public void TwoLossesAtNoLivesOfferAFreeLifeThatContinuesTheLevel()
		{
			PlayAsGuest();
			User.Data.AddLives(-User.Data.Lives());
			((MainMenu)Current).LevelCrunch();
			Settle();
			LevelCrunchProgress progress = LevelCrunchProgress.Instance;
			progress.StartLevel(Level(1));
			progress.AdvanceInLevel();
			GeneralProgress.Instance.CurrentPhrase = Phrases.Instance.PhraseFromFirstPhrases(0);
			progress.StageLost();
			progress.StageLost();
			screens.Push(Scene.Find<CategorySelection>());
			Settle();
			screens.Push(Scene.Find<LevelLose>());
			Settle();

			// Two losses with no lives left make UseLife offer the free life. Accepting continues
			// at category selection; the life given is spent, so lives stay 0.
			Scene.Find<LevelLose>().UseLife();
			Host.RunSeconds(1);
			Assert.Equal("[FreeLifeBonusView popupView]", PopupText);
			ShownPopup.Button1Tapped();
			Settle();
			Assert.IsType<CategorySelection>(Current);
			Assert.Equal(0, User.Data.Lives());
			Assert.Contains(Tapjoy.Events, e => e.Name == "life-used-level-crunch");
			Assert.True(User.Data.HasGivenFreeLifeBonus());
		}

		[Fact]
		public void CrossingFiftyThousandPointsGivesALifeWithItsPopup()
		{
			PlayAsGuest();
			// 49500 plus three stages of 300 gives 50400, which crosses 50000 and adds one life.
			User.Data.SaveTimeCrunchStageWonStats(1, 49500);
			int lives = User.Data.Lives();
			((MainMenu)Current).LevelCrunch();
			Settle();

			PlayLevel(1, 300);
			ShowLevelCrunched();
			Assert.Equal("You have reached 50,000 total Crunch Points.", PopupText);
			Assert.Equal(lives + 1, User.Data.Lives());
		}

		[Fact]
		public void FreeLivesCountLossesInARowAtNoLivesAndEachFiftyThousandCrossed()
		{
			PlayAsGuest();
			FreeLifeBonus bonus = FreeLifeBonus.Instance;
			UserData data = User.Data;
			data.AddLives(-data.Lives());
			bonus.StageLost();
			data.AddLives(1);
			// A loss while holding a life breaks the run, so the loss at 709 is again the first
			// one at no lives.
			bonus.StageLost();
			data.AddLives(-1);
			bonus.StageLost();
			Assert.False(bonus.MustGive());
			bonus.StageLost();
			bonus.StageLost();
			Assert.True(bonus.MustGive());
			bonus.Give();
			Assert.False(bonus.MustGive());

			// No life within a band; a jump across two multiples gives one, up to the higher.
			CrunchPointsBonus points = CrunchPointsBonus.Instance;
			// No multiple of 50000 is crossed past 50000 itself, so no life is given.
			points.Check(50000, 99999);
			Assert.False(points.HasGivenBonus());
			points.Check(49000, 101000);
			// Trace: lives end at 0 after the adds, Give makes 1 and this jump across 50000 and
			// 100000 makes 2; Limit becomes the higher multiple.
			Assert.Equal((true, 100000, 2), (points.HasGivenBonus(), points.Limit, data.Lives()));
		}

		[Fact]
		public void StatsShowTheTotalsTheHelpOnceAndTheGameServicesAlert()
		{
			PlayAsGuest();
			PlayLevel(1, 400);
			User.Data.SetHighScore(2500);
			((MainMenu)Current).Stats();
			Settle();
			Stats stats = Assert.IsType<Stats>(Current);
			Assert.Equal("1,200", Text(stats, "crunchPoints"));
			// Level 1 of 200 and 3 of 600 stars, three per level; the totals are shown with
			// thousands separators.
			Assert.Equal("1/<color=#bdbdbdff>200</color>", Text(stats, "level"));
			Assert.Equal("3/<color=#bdbdbdff>600</color>", Text(stats, "stars"));
			Assert.Equal("2,500", Text(stats, "highScore"));

			// The two help popups show on the first visit only. GameServices warns because the
			// user isn't signed in to game services.
			Host.RunSeconds(1);
			Assert.Equal("CRUNCH BUDDIES | This section shows your stats. Click '<b>Crunch Buddies</b>' to compare scores with friends.", PopupText);
			ClosePopup();
			Assert.Equal("TRACK PROGRESS | Click '<b>Game Center</b>' to track achievements and see global leaderboards.", PopupText);
			ClosePopup();
			stats.GameServices();
			Host.RunSeconds(1);
			Assert.Equal("GAME CENTER UNAVAILABLE | Player is not signed in.", PopupText);
			ClosePopup();

			screens.Pop();
			Settle();
			((MainMenu)Current).Stats();
			Settle();
			Host.RunSeconds(1);
			Assert.Null(PopupText);
		}

		[Fact]
		public void TheTotalPointsEventPutsExactly25000010InTheTopBand()
		{
			PlayAsGuest();
			// Exactly 25000010 total points is expected in the top band of the event.
			User.Data.SaveTimeCrunchStageWonStats(1, 25000010);
			Assert.Equal("25,000,010+ Crunch Points", Tapjoy.Events.Last(e => e.Name == "total-crunch-points").ItemName);
		}
	}
}
