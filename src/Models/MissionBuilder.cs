/*
 * Fills the Missions singleton with the mission catalog: Build registers the game's list, and
 * BuildForTesting registers a short set under ids from 1000. The order of the Add calls, not the
 * ids, decides the order in which Missions makes missions Current, and each id stays paired with
 * its mission for Missions.IdOf. Building the missions reads Phrases and LevelCrunchProgress, so
 * both must be loaded first. LockedSubcategories.Initialize must run afterwards to see the
 * unlockable pairs.
 */
using Core;
using Models.MissionCatalog;
using Models.MissionRewards;

namespace Models
{
	public class MissionBuilder : Singleton<MissionBuilder>
	{
		public MissionBuilder()
		{
		}

        public void BuildForTesting()
        {
            // Missions.Add does not check ids, so calling both methods, or one of them twice,
            // registers every mission again alongside the earlier ones.
            var missions = Singleton<Missions>.Instance;
            // ReachLevel with target 2 completes on a crunch of the level whose Index is 1.
            missions.Add(1000, new ReachLevel(2, new UnlockSubcategory("Sports", "Terminology", "Out of Bounds")));
            missions.Add(1001, new BeatWorld(1, new FreeLives(1)));
            missions.Add(1002, new ScoreCrunchPointsOnStage(1000, new UnlockSubcategory("TV", "Personality or Host", "Anderson Cooper")));
            missions.Add(1003, new ScoreCrunchPointsOnLevel(3000, new UnlockSubcategory("Food & Drink", "Dessert", "Strawberry Shortcake")));
            missions.Add(1004, new GetStarsOnLevel(3, new UnlockSubcategory("Movies", "Action", "The Bourne Identity")));
            missions.Add(1005, new GetStarsInWorld(1, 10, new UnlockSubcategory("Movies", "Director", "James Cameron")));
            missions.Add(1006, new BeatLevel(3, new UnlockSubcategory("Phrase", "Company Slogan", "Taste The Rainbow")));
            missions.Add(1007, new BeatPhraseFromEveryMainCategory(new UnlockSubcategory("Music", "Song Lyric", "Baby, you're a firework!")));
            missions.Add(1008, new SolvePhraseWithOnlyLettersDisplayed(2, new UnlockSubcategory("Arts & Culture", "Comedian", "Amy Schumer")));
        }

		public void Build()
		{
            var missions = Singleton<Missions>.Instance;

            // Position decides order: id 35 is added third, ahead of id 2, so it becomes Current
            // first. Missions that cannot be beaten in the background receive events only while
            // Current, so each waits until every earlier mission has been rewarded.
            missions.Add(0, new GetStarsOnLevel(3, new UnlockSubcategory("Movies", "Action", "The Bourne Identity")));
            missions.Add(1, new BeatLevel(3, new UnlockSubcategory("Phrase", "Company Slogan", "Taste The Rainbow")));
            // ScoreCrunchPointsOnStage targets rise along the list, from 500 here to 1200 at id
            // 34, so the stage score asked for grows with position.
            missions.Add(35, new ScoreCrunchPointsOnStage(500, new UnlockSubcategory("Things", "At The Beach", "Boogie Board")));
			// ScoreCrunchPointsOnLevel targets rise in the same way, from 2000 here to 5000 at id
			// 64.
			missions.Add(2, new ScoreCrunchPointsOnLevel(2000, new UnlockSubcategory("Food & Drink", "Dessert", "Strawberry Shortcake")));
			missions.Add(3, new BeatPhraseFromEveryMainCategory(new UnlockSubcategory("Music", "Song Lyric", "Baby, you're a firework!")));
			// SolvePhraseWithOnlyLettersDisplayed targets fall along the list: 6 here, then 5, 4
			// and 3, and finally 2 at id 26. Each later mission allows fewer letters.
			missions.Add(36, new SolvePhraseWithOnlyLettersDisplayed(6, new UnlockSubcategory("Arts & Culture", "Comedian", "Amy Schumer")));
            // BeatWorld missions for worlds 1 through 8 each give one free life. As background
            // missions, they can complete early and wait in PendingCompletedMissions until their
            // reward is given.
            missions.Add(5, new BeatWorld(1, new FreeLives(1)));
            // Keep each category and subcategory pair on one mission only. Mission.WasCompleted
            // treats any mission whose pair is already unlocked as completed, so a shared pair
            // would complete both missions once either is rewarded.
            missions.Add(37, new ScoreCrunchPointsOnStage(600, new UnlockSubcategory("TV", "Personality or Host", "Anderson Cooper")));
            missions.Add(38, new SolvePhraseWithOnlyLettersDisplayed(5, new UnlockSubcategory("Food & Drink", "Fruit or Vegetable", "Pomegranate")));
            missions.Add(39, new ScoreCrunchPointsOnLevel(2500, new UnlockSubcategory("Music", "Instrument", "Electric Guitar")));
            // SolveEachPhraseWithAtMostLetters targets fall one step per entry, from 10 here to 4
            // at id 63.
            missions.Add(40, new SolveEachPhraseWithAtMostLetters(10, new UnlockSubcategory("TV", "Game Show", "Deal or No Deal")));
            missions.Add(41, new ScoreCrunchPointsOnStage(650, new UnlockSubcategory("Games", "Toy", "Magic Eight Ball")));
            missions.Add(11, new BeatWorld(2, new FreeLives(1)));
            missions.Add(42, new ScoreCrunchPointsOnStage(700, new UnlockSubcategory("Sports", "Terminology", "Out of Bounds")));
            missions.Add(43, new SolveEachPhraseWithAtMostLetters(9, new UnlockSubcategory("Arts & Culture", "Celebration", "High School Prom")));
            missions.Add(44, new ScoreCrunchPointsOnLevel(2750, new UnlockSubcategory("TV", "Cartoon Series", "King of The Hill")));
            missions.Add(45, new SolvePhraseWithOnlyLettersDisplayed(4, new UnlockSubcategory("Movies", "Romance", "The Princess Bride")));
            missions.Add(46, new ScoreCrunchPointsOnStage(750, new UnlockSubcategory("Things", "In the Garage", "Tape Measure")));
            missions.Add(15, new BeatWorld(3, new FreeLives(1)));
            missions.Add(47, new ScoreCrunchPointsOnStage(800, new UnlockSubcategory("Food & Drink", "International", "Chicken Tikka Masala")));
            missions.Add(48, new SolveEachPhraseWithAtMostLetters(8, new UnlockSubcategory("Literature", "Comic Book", "The Amazing Spider-Man")));
            missions.Add(49, new ScoreCrunchPointsOnLevel(3000, new UnlockSubcategory("Arts & Culture", "Wedding", "Rehearsal Dinner")));
            missions.Add(50, new SolvePhraseWithOnlyLettersDisplayed(3, new UnlockSubcategory("Food & Drink", "Cocktail", "Long Island Iced Tea")));
            missions.Add(51, new ScoreCrunchPointsOnStage(850, new UnlockSubcategory("Science", "Nature", "Tropical Rainforest")));
            missions.Add(19, new BeatWorld(4, new FreeLives(1)));
            missions.Add(52, new ScoreCrunchPointsOnLevel(3500, new UnlockSubcategory("Geography", "Body of Water", "South China Sea")));
            missions.Add(53, new SolveEachPhraseWithAtMostLetters(7, new UnlockSubcategory("Literature", "Fairy Tale", "Hansel and Gretel")));
            missions.Add(54, new ScoreCrunchPointsOnStage(900, new UnlockSubcategory("Movies", "Documentary", "An Inconvenient Truth")));
            // The world is given one-based here, so GetStarsInWorld maps world 1 to Worlds[0].
            missions.Add(55, new GetStarsInWorld(1, 30, new UnlockSubcategory("Food & Drink", "Snack", "Goldfish Crackers")));
            missions.Add(56, new ScoreCrunchPointsOnStage(950, new UnlockSubcategory("Movies", "Director", "James Cameron")));
            missions.Add(22, new BeatWorld(5, new FreeLives(1)));
            missions.Add(57, new ScoreCrunchPointsOnStage(1000, new UnlockSubcategory("Science", "Element", "Magnesium")));
            missions.Add(58, new SolveEachPhraseWithAtMostLetters(6, new UnlockSubcategory("Geography", "US State", "Rhode Island")));
            missions.Add(59, new ScoreCrunchPointsOnLevel(4000, new UnlockSubcategory("Food & Drink", "Health Food", "Whole Wheat Bread")));
            missions.Add(60, new ScoreCrunchPointsOnStage(1100, new UnlockSubcategory("Movies", "Science Fiction", "Passengers")));
            missions.Add(25, new BeatWorld(6, new FreeLives(1)));
            missions.Add(26, new SolvePhraseWithOnlyLettersDisplayed(2, new UnlockSubcategory("Arts & Culture", "Famous Couple", "Beyonce & Jay-Z")));
            missions.Add(61, new SolveEachPhraseWithAtMostLetters(5, new UnlockSubcategory("Food & Drink", "Spice", "Cayenne Pepper")));
            missions.Add(62, new ScoreCrunchPointsOnLevel(4500, new UnlockSubcategory("Movies", "Thriller", "Snakes on a Plane")));
            missions.Add(28, new BeatWorld(7, new FreeLives(1)));
            missions.Add(34, new ScoreCrunchPointsOnStage(1200, new UnlockSubcategory("TV", "Horror Series", "Supernatural")));
            missions.Add(63, new SolveEachPhraseWithAtMostLetters(4, new UnlockSubcategory("Science", "Landform", "Archipelago")));
            // The escaped quotes are part of the phrase text. That text must match a phrase in
            // Phrases, or the UnlockSubcategory constructor logs an error.
            missions.Add(64, new ScoreCrunchPointsOnLevel(5000, new UnlockSubcategory("Phrase", "Famous Quote", "\"Let them eat cake\"")));
            missions.Add(30, new BeatWorld(8, new FreeLives(1)));
        }
	}
}
