/*
 * A mission that completes when every stage of one level is won with at most the target number of
 * letters displayed. It keeps one flag per stage for the level it last saw. When an event arrives
 * for a different level, the flags reset to a fresh all-false list, so progress never carries
 * across levels.
 */
using System.Collections.Generic;

namespace Models
{
	namespace MissionCatalog
	{
        public class SolveEachPhraseWithAtMostLetters : Mission
		{
			private int target;

            private Level currentLevel;
            private List<bool> results;

			public SolveEachPhraseWithAtMostLetters(int target, MissionReward reward) : base(reward)
			{
				this.target = target;
                results = new List<bool>();
			}

			public override bool CanBeBeatenInBackground()
			{
				return false;
			}

            public override void LevelStageWon(Level level, int stage, int crunchPoints, Phrases.Phrase phrase, int lettersDisplayed)
            {
                if (level != currentLevel) {
                    NewLevel(level);
				}
                // Stage numbers are one-based, and a later win of the same stage overwrites its
                // flag. With three stages and target 5, wins showing 4, 6 and 3 letters leave one
                // flag false, so the mission stays open.
                results[stage - 1] = (lettersDisplayed <= target);
				if (results.TrueForAll(result => result == true)) {
					MarkAsCompleted();
				}
            }

			public override void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
			{
                if (level != currentLevel) {
                    NewLevel(level);
				}
			}

            private void NewLevel(Level level)
            {
                currentLevel = level;
				results.Clear();
				for (int i = 0; i < level.StageCount; i++) {
                    results.Add(false);
				}
			}

			public override string Description()
			{
				return "Solve each phrase with " + target + " or less letters";
			}

            public override string DescriptionMultiline()
            {
                return "Solve each phrase with\n" + target + " or less letters";
            }
        }
	}
}
