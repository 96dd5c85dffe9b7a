/*
 * A mission that completes when the last level of one world is crunched with wasJustUnlocked set.
 * The constructor turns the world number into a World through LevelCrunchProgress.
 */
using Core;

namespace Models
{
    namespace MissionCatalog
    {
        public class BeatWorld : Mission
        {
            private World target;

            public BeatWorld(int target, MissionReward reward) : base(reward)
            {
                // The World is looked up once, at construction, so LevelCrunchProgress must
                // already hold its worlds when missions are built.
                this.target = Singleton<LevelCrunchProgress>.Instance.GetWorld(target);
            }

            public override void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
            {
                if (wasJustUnlocked && level.IsLastInWorld() && level.GetWorld.Index == target.Index) {
                    MarkAsCompleted();
                }
            }

            public override string Description()
            {
                return "Beat World " + target.Index + ": <b>" + target.Name + "</b>";
            }
        }
    }
}
