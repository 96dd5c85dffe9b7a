/*
 * A mission that completes when a single crunched level earns at least the target number of stars,
 * whether or not the crunch unlocked anything.
 */
namespace Models
{
    namespace MissionCatalog
    {
        public class GetStarsOnLevel : Mission
        {
            private int target;

            public GetStarsOnLevel(int target, MissionReward reward) : base(reward)
            {
                this.target = target;
            }

            public override void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
            {
                // This uses the stars from this crunch, not totalStars. With target 3, a crunch
                // giving 3 stars completes it.
                if (stars >= target) {
                    MarkAsCompleted();
                }
            }

            public override string Description()
            {
                return "Get " + target + " " + (target == 1 ? "star" : "stars") + " on a level";
            }
        }
    }
}
