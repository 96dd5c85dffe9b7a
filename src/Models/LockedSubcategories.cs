/*
 * Tracks which phrase subcategories are still locked. Initialize takes the unlockable set from
 * Missions, and Unlock records the pairs that have been granted. A pair counts as locked only
 * while it is unlockable and not yet unlocked. Missions must be built before Initialize runs, or
 * the unlockable set comes out empty.
 */
using System.Collections.Generic;
using System.Linq;
using Core;

namespace Models
{
    public class LockedSubcategories : Singleton<LockedSubcategories>
    {
        private HashSet<Phrases.CatSubPair> unlockableCategories;
        private List<Phrases.CatSubPair> unlockedCategories;

        public LockedSubcategories()
        {
        }

        public void Initialize()
        {
            unlockableCategories = Singleton<Missions>.Instance.CategoriesThatCanBeUnlocked();
            // Unlocks start empty on each Initialize. Those of missions rewarded earlier are
            // re-applied by Missions.ReapplyUnlocks once the player's data is loaded.
            unlockedCategories = new List<Phrases.CatSubPair>();
        }

        private void Add(string category, string subcategory)
        {
            unlockableCategories.Add(new Phrases.CatSubPair(category, subcategory));
        }

        public bool IsLocked(Phrases.CatSubPair catSubPair)
        {
            // Pairs are matched on their category and subCategory fields, not on object identity,
            // so a separately created pair with the same names matches.
            return unlockableCategories.Any(cat => cat.category == catSubPair.category && cat.subCategory == catSubPair.subCategory) &&
                !unlockedCategories.Any(cat => cat.category == catSubPair.category && cat.subCategory == catSubPair.subCategory);
        }

        public void Unlock(Phrases.CatSubPair catSubPair)
        {
            unlockedCategories.Add(catSubPair);
        }
    }
}
