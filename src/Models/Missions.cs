/*
 * Holds the registered missions in Add order, with a parallel list of ids that Add grows in step
 * so that IdOf can index both lists alike. It forwards game events to the missions and answers
 * which mission is current or waiting for its reward. Current is the first mission not yet
 * rewarded, so rewards advance strictly in list order. Completions can come out of order for
 * missions that can be beaten in the background.
 */
using System.Collections.Generic;
using System.Linq;
using Core;

namespace Models
{
    public class Missions : Singleton<Missions>
    {
        private List<Mission> missions;
        private List<int> ids;

        public Missions()
        {
            missions = new List<Mission>();
            ids = new List<int>();
        }

        public void Add(int id, Mission mission)
        {
            missions.Add(mission);
            ids.Add(id);
        }

        public Mission At(int index)
        {
            // Indexing is one-based: At(1) returns the first added mission, and At(0) throws.
            return missions[index - 1];
        }

        public bool AreAllMissionsCompleted()
        {
            return missions.All(mission => mission.WasCompleted());
        }

        public Mission FirstNonCompleted
        {
            get {
                // First throws InvalidOperationException when every mission is completed, so check
                // AreAllMissionsCompleted before reading this.
                return missions.First(mission => !mission.WasCompleted());
            }
        }

        public void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
        {
            Forward(delegate (Mission mission) {
                mission.LevelCrunched(level, wasJustUnlocked, crunchPoints, totalCrunchPoints, stars, totalStars);
            });
        }

        public void LevelStageWon(Level level, int stage, int crunchPoints, Phrases.Phrase phrase, int lettersDisplayed)
        {
            Forward(delegate (Mission mission) {
                mission.LevelStageWon(level, stage, crunchPoints, phrase, lettersDisplayed);
            });
        }

        private void Forward(System.Action<Mission> callback)
        {
            foreach (Mission mission in missions) {
                // Missions that cannot be beaten in the background get the event only while they
                // are Current. For example, a ScoreCrunchPointsOnStage mission further down the
                // list ignores a high stage score until every mission before it has been rewarded.
                if (!mission.WasCompleted() && (mission.CanBeBeatenInBackground() || (HasCurrentMission() && mission == Current))) {
                    callback(mission);
                }
            }
        }

        public bool HasCurrentMission()
        {
            return missions.Any(mission => !mission.WasRewardGiven());
        }

        public Mission Current
        {
            get {
                // First throws when every reward has been given; HasCurrentMission guards that
                // case.
                return missions.First(mission => !mission.WasRewardGiven());
            }
        }

        public bool HasPendingCompletedMissions()
        {
            return PendingCompletedMissions.Any(mission => mission.WasCompleted() && !mission.WasRewardGiven());
        }

        public List<Mission> PendingCompletedMissions
        {
            get { 
                return missions.Where(mission => mission.WasCompleted() && !mission.WasRewardGiven()).ToList();
            }
        }

        public HashSet<Phrases.CatSubPair> CategoriesThatCanBeUnlocked()
        {
            // LockedSubcategories.Initialize takes this set as its unlockable pairs, so all
            // missions must be added before it runs.
            var result = new HashSet<Phrases.CatSubPair>();
            foreach (Mission mission in missions) {
                if (mission.UnlocksSubcategory()) {
                    result.Add(mission.SubcategoryToBeUnlocked());
                }
            }
            return result;
        }

        /// <summary>
        /// Unlocks again, through Unlock, the subcategories of missions already rewarded.
        /// </summary>
        public void ReapplyUnlocks()
        {
            // Only the rewarded flag stored in User.Data is checked. Call this after
            // LockedSubcategories.Initialize, because Initialize clears the unlocked list and
            // would drop these unlocks again.
            foreach (Mission mission in missions.Where(mission => mission.UnlocksSubcategory() && User.Data.WasMissionRewarded(mission))) {
                Singleton<LockedSubcategories>.Instance.Unlock(mission.SubcategoryToBeUnlocked());
            }
        }

        public int IdOf(Mission mission)
        {
            // A mission not in the list makes IndexOf return -1, and the id lookup then throws.
            return ids[missions.IndexOf(mission)];
        }
    }
}
