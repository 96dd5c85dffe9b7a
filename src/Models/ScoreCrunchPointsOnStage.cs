/*
 * A mission that receives events only while it is Current, and completes as soon as one won stage
 * scores at least the target crunch points.
 */
namespace Models
{
	namespace MissionCatalog
	{
        public class ScoreCrunchPointsOnStage : Mission
		{
			private int target;

			public ScoreCrunchPointsOnStage(int target, MissionReward reward) : base(reward)
			{
				this.target = target;
			}

			public override bool CanBeBeatenInBackground()
			{
				return false;
			}

            public override void LevelStageWon(Level level, int stage, int crunchPoints, Phrases.Phrase phrase, int lettersDisplayed)
            {
				// Only a single stage's crunchPoints count. With target 500, two stages of 300
				// each on one level do not complete it.
				if (crunchPoints >= target) {
					MarkAsCompleted();
				}
            }

            public override string Description()
			{
				return "Score " + Core.Util.ToLocalizedString(target) + "+ Crunch Points on a stage";
            }

            public override string DescriptionMultiline()
            {
                return "Score " + Core.Util.ToLocalizedString(target) + "+ Crunch Points\non a stage";
            }
        }
	}
}
