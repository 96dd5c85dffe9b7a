/*
 * A mission that completes when the crunched level's Index plus one equals the target. For
 * example, target 2 completes on the level with Index 1.
 */
namespace Models
{
    namespace MissionCatalog
    {
        public class ReachLevel : Mission
        {
            private int target;

            public ReachLevel(int target, MissionReward reward) : base(reward)
            {
                this.target = target;
            }

            public override void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
            {
                // This is an equality check, not at-least, so crunching a level with a higher
                // Index does not complete the mission.
                if (level.Index + 1 == target) {
                    MarkAsCompleted();
                }
            }

            public override string Description()
            {
                return "Reach Level " + target;
            }
        }
    }
}
