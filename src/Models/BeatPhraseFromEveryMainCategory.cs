/*
 * A mission that completes when, after a won stage, every active main category has been used by
 * the player. A category named brands, in any letter case, is exempt from the check.
 */
using System.Linq;
using Core;

namespace Models
{
	namespace MissionCatalog
	{
        public class BeatPhraseFromEveryMainCategory : Mission
		{
			public BeatPhraseFromEveryMainCategory(MissionReward reward) : base(reward)
			{
			}

            public override void LevelStageWon(Level level, int stage, int crunchPoints, Phrases.Phrase phrase, int lettersDisplayed)
            {
                var activeMainCategories = Singleton<Phrases>.Instance.Categories.Where(cat => User.Data.IsCategoryActive(cat));
                // All is true on an empty sequence, so with no active categories the first won
                // stage completes the mission.
                if (activeMainCategories.All(cat => User.Data.WasMainCategoryUsed(cat) || cat.ToLower() == "brands"))
                    MarkAsCompleted();
            }

            public override string Description()
			{
				return "Beat a phrase from every category";
			}
        }
	}
}
