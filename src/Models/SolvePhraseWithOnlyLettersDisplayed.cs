/*
 * A mission that receives events only while it is Current, and completes when any single won stage
 * had no more than the target number of letters displayed.
 */
namespace Models
{
	namespace MissionCatalog
	{
        public class SolvePhraseWithOnlyLettersDisplayed : Mission
		{
			private int target;

			public SolvePhraseWithOnlyLettersDisplayed(int target, MissionReward reward) : base(reward)
			{
				this.target = target;
			}

			public override bool CanBeBeatenInBackground()
			{
				return false;
			}

			public override void LevelStageWon(Level level, int stage, int crunchPoints, Phrases.Phrase phrase, int lettersDisplayed)
			{
				// This is an at-most check: with target 3, a stage won showing 2 or 3 letters
				// completes the mission, but 4 does not.
				if (lettersDisplayed <= target) {
					MarkAsCompleted();
				}
			}

			public override string Description()
			{
                return "Solve a phrase with only " + target + " " + (target == 1 ? "letter" : "letters") + " displayed";
            }

            public override string DescriptionMultiline()
            {
                return "Solve a phrase with only\n" + target + " " + (target == 1 ? "letter" : "letters") + " displayed";
            }
        }
	}
}
