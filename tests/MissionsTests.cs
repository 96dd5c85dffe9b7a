/*
 * Tests that missions complete, pay out and unlock the right content when levels are played
 * through the same model calls the gameplay makes. LevelPlayTest gives every test the same steps:
 * a guest on the main menu, PlayLevel to win a level stage by stage, ShowLevelCrunched to push the
 * results screen and wait for its popups, and ClosePopup to dismiss them one by one. Some tests
 * call Mission objects directly, with their own ids; others go through the Missions catalog and
 * MissionCompletionView. Popup order matters: a callback passed to Check runs only once the last
 * popup has closed.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Models;
using Models.MissionCatalog;
using UnityEngine;
using Views;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// What the missions and progress tests share: a guest on the main menu, and levels played
	/// through the model calls the gameplay makes.
	/// </summary>
	public abstract class LevelPlayTest : GameTest
	{
		/// <summary>
		/// Index 10 is World 1's last level in the tests below; PopupsTests beats the previous
		/// level at index - 1 to unlock one, so indexes run in play order.
		/// </summary>
		protected static Level Level(int index)
		{
			return LevelCrunchProgress.Instance.GetLevelByIndex(index);
		}

		/// <summary>
		/// Wins every stage of the level with the same points and letters displayed.
		/// </summary>
		protected static void PlayLevel(int index, int pointsPerStage, int lettersDisplayed = 10)
		{
			LevelCrunchProgress progress = LevelCrunchProgress.Instance;
			progress.StartLevel(Level(index));
			// The loop has no bound of its own: the level's stage count ends it through
			// JustPlayedLastStage, and AdvanceInLevel runs only between stages, never after the
			// last one.
			for (int stage = 1; ; stage++)
			{
				// Phrase and letter counts are set before StageWon, so anything the win reads from
				// GeneralProgress matches this stage.
				GeneralProgress.Instance.CurrentPhrase = Phrases.Instance.PhraseFromFirstPhrases(stage);
				GeneralProgress.Instance.SetLettersLeftBlankWhenUserPressedCrunch(3, lettersDisplayed);
				progress.StageWon(pointsPerStage);
				if (progress.JustPlayedLastStage())
				{
					return;
				}
				progress.AdvanceInLevel();
			}
		}

		/// <summary>
		/// Shows the level's results screen, as the win screen does, until its popups show.
		/// </summary>
		protected void ShowLevelCrunched()
		{
			// Settle lets the screen change finish, and the five seconds give the results screen
			// time to bring up its first popup before callers read PopupText.
			screens.Push(Scene.Find<LevelCrunched>());
			Settle();
			Host.RunSeconds(5);
		}

		protected static void ClosePopup()
		{
			// The second after the tap lets the next queued popup appear, or the popup hide,
			// before the caller checks.
			ShownPopup.CloseTapped();
			Host.RunSeconds(1);
		}
	}

	public class MissionsTests : LevelPlayTest
	{
		[Fact]
		public void AFinishedLevelCompletesTheMissionUnlocksItsSubcategoryAndTheOverviewShowsTheNext()
		{
			// 400 points on each of level 1's three stages gives 1200 points and 3 stars, the same
			// totals ProgressTests reads, and that completes the first mission and its unlock.
			PlayAsGuest();
			((MainMenu)Current).LevelCrunch();
			Settle();

			PlayLevel(1, 400);
			ShowLevelCrunched();
			Assert.Equal("Get 3 stars on a level  Category unlocked: <b>Movies - Action</b>", PopupText);
			// The reward is a subcategory unlock, not lives, so the heart stays hidden.
			Assert.False(Shown(Scene.Get<HeartInPopup>(MissionCompletionView.Instance, "heart"), "heart"));
			ClosePopup();
			Assert.Null(PopupText);
			Assert.False(LockedSubcategories.Instance.IsLocked(Phrases.Instance.GetCatSubPair("Movies", "Action")));

			Scene.Find<LevelCrunched>().NextLevel();
			Settle();
			Host.RunSeconds(2);
			// The overview lives in the level list of the selection screen, and it opens by itself
			// on the next level.
			LevelOverview overview = Scene.Get<LevelOverview>(Scene.Find<LevelSelection>().GetComponentInChildren<LevelListView>(), "levelOverview");
			Assert.True(overview.gameObject.activeInHierarchy);
			Assert.Equal("2", Text(overview, "levelNumber"));
			Assert.Equal("Beat 3 levels in a row", Text(overview, "currentMissionDescription"));
			// The unlocked subcategory's first phrase is the next one picked.
			Assert.Equal("The Bourne Identity", LevelCrunchParameters.Instance.PickRandomPhrase(null, 2, 1, false).text);
		}

		[Fact]
		public void EachMissionKindCompletesOnlyWhenItsTargetIsMet()
		{
			PlayAsGuest();
			int id = 900;
			// Ids start at 900 and go up, so each added mission gets its own id.
			System.Func<Mission, Mission> add = mission => { Missions.Instance.Add(id++, mission); return mission; };
			MissionReward none = new MissionReward();
			// Both point arguments get the same value, and so do both star arguments; the missions
			// below can't tell them apart.
			System.Action<Mission, int, bool, int, int> crunched = (mission, level, unlocked, points, stars) => mission.LevelCrunched(Level(level), unlocked, points, points, stars, stars);
			System.Action<Mission, int, int, int, int> won = (mission, level, stage, points, letters) => mission.LevelStageWon(Level(level), stage, points, null, letters);

			Mission beatLevel = add(new BeatLevel(3, none));
			// Level 3 with unlocked false and level 2 are expected not to count, while level 4
			// does, so a newly unlocked level past the target completes BeatLevel(3).
			crunched(beatLevel, 3, false, 0, 0);
			crunched(beatLevel, 2, true, 0, 0);
			Assert.False(beatLevel.WasCompleted());
			crunched(beatLevel, 4, true, 0, 0);
			Assert.True(beatLevel.WasCompleted());

			Mission inARow = add(new BeatLevelsInARow(2, none));
			// The streak counter is raised before each crunch, as a win would; the mission
			// completes once the count reaches 2.
			User.Data.IncreaseLevelsBeatInARow();
			crunched(inARow, 1, true, 0, 0);
			Assert.False(inARow.WasCompleted());
			User.Data.IncreaseLevelsBeatInARow();
			crunched(inARow, 2, true, 0, 0);
			Assert.True(inARow.WasCompleted());

			Mission beatWorld = add(new BeatWorld(1, none));
			// Level 10 isn't newly unlocked, 9 doesn't end the world, and 20 belongs to another
			// world, so none of them completes BeatWorld(1).
			crunched(beatWorld, 10, false, 0, 0);
			crunched(beatWorld, 9, true, 0, 0);
			crunched(beatWorld, 20, true, 0, 0);
			Assert.False(beatWorld.WasCompleted());

			Mission starsOnLevel = add(new GetStarsOnLevel(3, none));
			crunched(starsOnLevel, 1, true, 0, 2);
			Assert.False(starsOnLevel.WasCompleted());

			Mission starsInWorld = add(new GetStarsInWorld(1, 6, none));
			// Saved stats give World 1 3 + 3 = 6 stars. The crunch of level 11 doesn't count
			// because that level is outside World 1. The replay of level 2 at 130, with no stars
			// of its own, completes the mission, so the total comes from the saved stats.
			User.Data.SaveLevelStats(Level(1), true, 3, 1200);
			crunched(starsInWorld, 1, true, 0, 3);
			User.Data.SaveLevelStats(Level(2), true, 3, 1200);
			crunched(starsInWorld, 11, true, 0, 3);
			Assert.False(starsInWorld.WasCompleted());
			crunched(starsInWorld, 2, false, 0, 0);
			Assert.True(starsInWorld.WasCompleted());

			Mission scoreOnLevel = add(new ScoreCrunchPointsOnLevel(2000, none));
			// The target is inclusive: 1999 falls short, and exactly 2000 completes it.
			crunched(scoreOnLevel, 1, true, 1999, 0);
			Assert.False(scoreOnLevel.WasCompleted());
			crunched(scoreOnLevel, 1, true, 2000, 0);
			Assert.True(scoreOnLevel.WasCompleted());

			Mission scoreOnStage = add(new ScoreCrunchPointsOnStage(500, none));
			won(scoreOnStage, 1, 1, 499, 10);
			Assert.False(scoreOnStage.WasCompleted());

			// Every stage of one level: a win on another level starts the count again, and a
			// stage won again replaces its result.
			Mission eachPhrase = add(new SolveEachPhraseWithAtMostLetters(5, none));
			won(eachPhrase, 2, 1, 0, 5);
			won(eachPhrase, 2, 2, 0, 5);
			won(eachPhrase, 1, 3, 0, 5);
			// Trace: level 2's two wins are dropped when level 1's stage 3 arrives. Stage 1 then
			// has 4 letters and stage 2 has 6, which is over 5. The second win of stage 2 with 5
			// replaces the 6, and all three stages of level 1 are then within 5.
			won(eachPhrase, 1, 1, 0, 4);
			won(eachPhrase, 1, 2, 0, 6);
			Assert.False(eachPhrase.WasCompleted());
			won(eachPhrase, 1, 2, 0, 5);
			Assert.True(eachPhrase.WasCompleted());

			Mission lettersDisplayed = add(new SolvePhraseWithOnlyLettersDisplayed(2, none));
			// A win with 3 letters showing misses a target of 2, and one with exactly 2 meets it.
			won(lettersDisplayed, 1, 1, 0, 3);
			Assert.False(lettersDisplayed.WasCompleted());
			won(lettersDisplayed, 1, 1, 0, 2);
			Assert.True(lettersDisplayed.WasCompleted());

			// Every active category: one switched off no longer counts.
			Mission everyCategory = add(new BeatPhraseFromEveryMainCategory(none));
			// Every category but Movies is marked as used, so one active category is still missing
			// until Movies is made inactive.
			foreach (string category in Phrases.Instance.Categories.Where(category => category != "Movies"))
			{
				User.Data.AddUsedMainCategory(category);
			}
			won(everyCategory, 1, 1, 0, 10);
			Assert.False(everyCategory.WasCompleted());
			User.Data.SetInactiveCategories(new List<string> { "Movies" });
			won(everyCategory, 1, 2, 0, 10);
			Assert.True(everyCategory.WasCompleted());

			Mission reachLevel = add(new ReachLevel(3, none));
			// The test expects beating level 2, and not level 3 alone, to complete ReachLevel(3).
			crunched(reachLevel, 3, true, 0, 0);
			Assert.False(reachLevel.WasCompleted());
			crunched(reachLevel, 2, true, 0, 0);
			Assert.True(reachLevel.WasCompleted());
		}

		[Fact]
		public void RewardsAreGivenOnceAndALivesRewardGetsItsOwnPopup()
		{
			PlayAsGuest();
			Missions missions = Missions.Instance;
			int lives = User.Data.Lives();

			// A mission that counts only while current gets nothing before its turn.
			missions.LevelStageWon(Level(1), 1, 900, null, 1);
			Assert.False(missions.At(3).WasCompleted());
			Assert.False(missions.At(6).WasCompleted());

			// Three stars (the current mission) on the last level of World 1 (a lives mission).
			missions.LevelCrunched(Level(10), true, 1200, 1200, 3, 3);
			bool done = false;
			// The callback must wait for both popups: it is still false after the first close and
			// true only after the second.
			MissionCompletionView.Instance.Check(() => done = true, 10);
			Host.RunSeconds(1);
			// This first close dismisses the current mission's popup; the World 1 popup with its
			// one-life heart comes next.
			ClosePopup();
			HeartInPopup heart = Scene.Get<HeartInPopup>(MissionCompletionView.Instance, "heart");
			Assert.Equal("Beat World 1: <b>Apollo</b>", PopupText);
			Assert.True(Shown(heart, "heart"));
			Assert.Equal("+1", Text(heart, "number"));
			Assert.False(done);
			ClosePopup();
			Assert.True(done);
			Assert.Null(PopupText);
			Assert.Equal(lives + 1, User.Data.Lives());

			done = false;
			// A second Check shows nothing and gives no life, so a reward is paid only once.
			MissionCompletionView.Instance.Check(() => done = true, 10);
			Host.RunSeconds(1);
			Assert.True(done);
			Assert.Null(PopupText);
			Assert.Equal(lives + 1, User.Data.Lives());

			// Now current, the stage mission counts.
			missions.LevelStageWon(Level(1), 1, 500, null, 10);
			Assert.True(missions.At(3).WasCompleted());
		}

		[Fact]
		public void ARewardedUnlockIsStillUnlockedAfterARestart()
		{
			PlayAsGuest();
			// Three stars on level 1 complete the first mission; Check and Settle apply its unlock
			// reward before the restart.
			Missions.Instance.LevelCrunched(Level(1), true, 1200, 1200, 3, 3);
			MissionCompletionView.Instance.Check(() => { }, 1);
			Settle();

			RestartGame();
			Assert.False(LockedSubcategories.Instance.IsLocked(Phrases.Instance.GetCatSubPair("Movies", "Action")));
			// Only the rewarded subcategory is unlocked after the restart; other locked ones stay
			// locked.
			Assert.True(LockedSubcategories.Instance.IsLocked(Phrases.Instance.GetCatSubPair("Phrase", "Company Slogan")));
		}
	}
}
