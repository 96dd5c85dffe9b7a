/*
 * A mission that completes when a crunch newly unlocks a level whose Index is at least the target.
 * The reward is handed to the Mission base.
 */
namespace Models
{
    namespace MissionCatalog
    {
        public class BeatLevel : Mission
        {
            private int target;

            public BeatLevel(int target, MissionReward reward) : base(reward)
            {
                this.target = target;
            }

            public override void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
            {
                // Because wasJustUnlocked is required, a crunch that unlocks nothing is ignored,
                // whatever the level's Index.
                if (wasJustUnlocked && level.Index >= target) {
                    MarkAsCompleted();
                }
            }

            public override string Description()
            {
				return "Beat " + target + " " + (target == 1 ? "level" : "levels") + " in a row";
            }
        }
    }
}
