/*
 * A default reward that does nothing. Subclasses override only the queries and actions they
 * support, and Mission forwards every reward question here.
 */
namespace Models
{
    public class MissionReward
    {
        public MissionReward()
        {
        }

        public virtual bool GivesLives()
        {
            return false;
        }

        public virtual int LivesToReward()
        {
            return 0;
        }

        public virtual bool UnlocksSubcategory()
        {
            return false;
        }

        public virtual Phrases.CatSubPair SubcategoryToBeUnlocked()
        {
            // Mission.WasCompleted and Missions.CategoriesThatCanBeUnlocked ask for the pair only
            // after UnlocksSubcategory returns true, so they do not read this null.
            return null;
        }

        public virtual void Give()
        {
        }

        public virtual void PopupShown()
        {
        }

        public virtual string Description()
        {
            return null;
        }
    }
}
