/*
 * A mission that completes once the streak held in User.Data.LevelsBeatInARow reaches the target.
 * The check runs on every crunch that Missions forwards here.
 */
namespace Models
{
    namespace MissionCatalog
    {
        public class BeatLevelsInARow : Mission
        {
            private int target;

            public BeatLevelsInARow(int target, MissionReward reward) : base(reward)
            {
                this.target = target;
            }

            public override void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
            {
                // The level and score arguments are ignored and only the stored streak matters.
                // With target 3, any crunch after which the count reads 3 or more completes it.
                if (User.Data.LevelsBeatInARow() >= target) {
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
