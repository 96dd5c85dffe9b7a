/*
 * A mission that receives events only while it is Current, and completes when one crunch scores at
 * least the target crunch points on a level.
 */
namespace Models
{
	namespace MissionCatalog
	{
        public class ScoreCrunchPointsOnLevel : Mission
		{
			private int target;

			public ScoreCrunchPointsOnLevel(int target, MissionReward reward) : base(reward)
			{
				this.target = target;
			}

			public override bool CanBeBeatenInBackground()
			{
				return false;
			}

			public override void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
			{
				// This uses crunchPoints from this crunch, not totalCrunchPoints. Target 2000 is
				// met by exactly 2000.
				if (crunchPoints >= target) {
					MarkAsCompleted();
				}
			}

			public override string Description()
			{
				return "Score " + Core.Util.ToLocalizedString(target) + "+ Crunch Points on a level";
            }

            public override string DescriptionMultiline()
            {
                return "Score " + Core.Util.ToLocalizedString(target) + "+ Crunch Points\non a level";
            }
        }
	}
}
