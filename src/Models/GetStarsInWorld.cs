/*
 * A mission that completes once the targeted world has earned at least a given number of stars.
 * The check runs on every crunch of a level in that world.
 */
using Core;

namespace Models
{
	namespace MissionCatalog
	{
        public class GetStarsInWorld : Mission
		{
            private World targetWorld;
            private int targetStars;

            public GetStarsInWorld(int targetWorld, int targetStars, MissionReward reward) : base(reward)
			{
                // The world number is one-based here, so world 1 maps to Worlds[0]. A value of 0,
                // or one past the end of the list, throws at construction.
                this.targetWorld = Singleton<LevelCrunchProgress>.Instance.Worlds[targetWorld - 1];
                this.targetStars = targetStars;
			}

            public override void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
            {
                // EarnedStars is the world's running total, so stars earned on earlier levels of
                // the world count toward the target.
                if (level.GetWorld.Index == targetWorld.Index && level.GetWorld.EarnedStars >= targetStars) {
                    MarkAsCompleted();
                }
            }

            public override string Description()
			{
				return "Get " + targetStars + " " + (targetStars == 1 ? "star" : "stars") + " in World " + targetWorld.Index + ": " + targetWorld.Name;
			}
		}
	}
}
