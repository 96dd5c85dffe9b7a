/*
 * A reward that unlocks one phrase subcategory and queues a chosen phrase to be played next. The
 * constructor resolves the pair through Phrases and logs an error if the phrase is not found, so
 * Phrases must be loaded before missions are built. Give unlocks the pair in LockedSubcategories,
 * and PopupShown passes the phrase to LevelCrunchParameters.
 */
using UnityEngine;
using Core;

namespace Models
{
    namespace MissionRewards
    {
        public class UnlockSubcategory : MissionReward
        {
            private Phrases.CatSubPair catSubPair;
            private string firstPhraseToShow;

            public UnlockSubcategory(string category, string subcategory, string firstPhraseToShow)
            {
                catSubPair = Singleton<Phrases>.Instance.GetCatSubPair(category, subcategory);
                this.firstPhraseToShow = firstPhraseToShow;
                if (!Singleton<Phrases>.Instance.Exists(firstPhraseToShow)) {
                    Debug.LogError("does not exist: " + firstPhraseToShow);
                }
            }

            public override bool UnlocksSubcategory()
            {
                return true;
            }

            public override Phrases.CatSubPair SubcategoryToBeUnlocked()
            {
                return catSubPair;
            }

            public override void Give()
            {
                Singleton<LockedSubcategories>.Instance.Unlock(catSubPair);
            }

            public override void PopupShown()
            {
                Singleton<LevelCrunchParameters>.Instance.SetNextPhrase(firstPhraseToShow);
            }

            public override string Description()
            {
                // The <b> tags bold the pair as rich text, and the line break places it under the
                // heading.
                return "Category unlocked:\n<b>" + catSubPair.category + " - " + catSubPair.subCategory + "</b>";
            }
        }
    }
}
