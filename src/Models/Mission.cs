/*
 * Base type for missions. Subclasses override LevelCrunched or LevelStageWon and call
 * MarkAsCompleted. Completion and reward records live in User.Data, and every reward query goes to
 * the MissionReward passed in. A mission's id comes from its registration in Missions.
 */
using Core;

namespace Models
{
    public class Mission
    {
        private MissionReward reward;
        private bool wasRewardGiven;

        public Mission(MissionReward reward)
        {
            this.reward = reward;
        }

        /// <summary>
        /// Returning false makes Missions forward events to this mission only while it is Current.
        /// </summary>
        public virtual bool CanBeBeatenInBackground()
        {
            return true;
        }

        public virtual string Description()
        {
            return null;
        }

        public virtual string DescriptionMultiline()
        {
            return Description();
        }

        public string RewardDescription()
        {
            return reward.Description();
        }

        public virtual bool GivesLives()
        {
            return reward.GivesLives();
        }

        public virtual int LivesToReward()
        {
            return reward.LivesToReward();
        }

        public virtual bool UnlocksSubcategory()
        {
            return reward.UnlocksSubcategory();
        }

        public virtual Phrases.CatSubPair SubcategoryToBeUnlocked()
        {
            return reward.SubcategoryToBeUnlocked();
        }

        public void MarkAsCompleted()
        {
            User.Data.MissionCompleted(this);
        }

        public bool WasCompleted()
        {
            // A mission whose subcategory is already unlocked counts as completed even when no
            // completion is stored in User.Data. WasRewardGiven applies the same test.
            return User.Data.WasMissionCompleted(this) ||
                (UnlocksSubcategory() && !Singleton<LockedSubcategories>.Instance.IsLocked(SubcategoryToBeUnlocked()));
        }

        public int Id
        {
            get {
                // This works only for a mission registered through Missions.Add. For any other
                // mission, IndexOf gives -1 and the id lookup throws.
                return Singleton<Missions>.Instance.IdOf(this);
            }
        }

        public virtual void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
        {
        }

		public virtual void LevelStageWon(Level level, int stage, int crunchPoints, Phrases.Phrase phrase, int lettersDisplayed)
		{
		}

        public bool WasRewardGiven()
        {
            return User.Data.WasMissionRewarded(this) || (UnlocksSubcategory() && !Singleton<LockedSubcategories>.Instance.IsLocked(SubcategoryToBeUnlocked()));
        }

        public void GiveReward()
        {
            // Storing the rewarded flag is what moves Missions.Current on to the next mission.
            reward.Give();
            User.Data.MissionRewarded(this);
        }

        public void PopupShown()
        {
            reward.PopupShown();
        }
    }
}
