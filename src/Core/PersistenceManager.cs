/*
 * Keeps a signed-in user's key-value data and integer statistics in memory in three layers each:
 * the last values known to be on the server (remote), the values the game reads and writes
 * (local), and the difference between them (to-sync). Every setter updates the local layer and
 * rebuilds the difference. The next Update writes that difference to SecurePlayerPrefs under a
 * per-user key. PersistentDataSynchronizer reads copies of the difference, sends them, and reports
 * back through HandleCommandsResult, UserDataSynchronized and StatisticsSynchronized, which move
 * the sent values into the remote layer. SignedIn lays stored differences over the server data, so
 * unsent changes survive a restart, while SaveState and LoadState keep a separate snapshot of the
 * remote layer.
 */
using Models;
using PlayFab.ClientModels;
using PlayFab.Json;
using SecPlayerPrefs;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core
{
    public class PersistenceManager : Singleton<PersistenceManager>
    {
        /// <summary>
        /// One global key, not prefixed per user, holding the snapshot written by SaveState and
        /// read by LoadState.
        /// </summary>
        const string persistenceKey = "persistence-manager-offline-data";

        /// <summary>
        /// Keys starting with '#' are commands: UserDataSynchronized never copies them into the
        /// remote layer, so while the local layer holds this key it stays in the to-sync set.
        /// </summary>
        const string addLivesCommandKey = "#add-lives";
        const string totalLivesKey = "lives";

        /// <summary>
        /// Suffixes passed through GetUserKey, so each user, or 'Guest', has its own stored pending
        /// differences.
        /// </summary>
        const string userDataToSyncKey = "userDataToSync";
        const string statisticsToSyncKey = "statisticsToSync";


        [SerializeField]
        PersistentDataSynchronizer synchronizer;

        string userId = null;
        /// <summary>
        /// User data values are kept as strings; the typed setters convert with ToString and the
        /// getters parse the string back.
        /// </summary>
        Dictionary<string, object> localUserData;
        Dictionary<string, object> remoteUserData;
        /// <summary>
        /// Rebuilt from scratch by UpdateUserDataToSync; it holds local values whose key is missing
        /// from remote or whose string differs.
        /// </summary>
        Dictionary<string, object> userDataToSync;

        Dictionary<string, object> localStatistics;
        Dictionary<string, object> remoteStatistics;
        Dictionary<string, object> statisticsToSync;

        /// <summary>
        /// Set whenever a to-sync set is rebuilt; Update saves and clears it at most once per
        /// frame.
        /// </summary>
        bool isDirty = false;


        /// <summary>
        /// Keys the synchronizer puts first when a batch has to be cut down to its per-request
        /// limit.
        /// </summary>
        public void SetAtomicKeys(params string[] keys)
        {
            synchronizer.SetAtomicKeys(keys.ToList());
        }


        /// <summary>
        /// SignedIn and every setter use these dictionaries, so Start must run before them.
        /// </summary>
        void Start()
        {
            localUserData = new Dictionary<string, object>();
            remoteUserData = new Dictionary<string, object>();
            userDataToSync = new Dictionary<string, object>();

            localStatistics = new Dictionary<string, object>();
            remoteStatistics = new Dictionary<string, object>();
            statisticsToSync = new Dictionary<string, object>();
        }


        /// <summary>
        /// Seeds both layers from the server, lays stored pending changes over them, and starts
        /// syncing only when userId is non-null, so a guest's data stays local. isDirty is reset
        /// before the Initialize calls so that it ends true only if stored differences were found.
        /// Entries are added on top of whatever the dictionaries already hold; SignedOut is what
        /// empties them.
        /// </summary>
        public void SignedIn(string userId, Dictionary<string, string> userData, Dictionary<string, int> statistics)
        {
            this.userId = userId;

            isDirty = false;

            InitializeUserData(userData);
            InitializeStatistics(statistics);
            // Called after both layers are seeded, so it sees the restored values.
            Singleton<Missions>.Instance.ReapplyUnlocks();

            if (this.userId != null)
            {
                synchronizer.SignedIn();
            }
        }


        void InitializeUserData(Dictionary<string, string> userData)
        {
            foreach (string key in userData.Keys)
            {
                remoteUserData[key] = userData[key];
                localUserData[key] = userData[key];
            }

            // Pending differences saved by an earlier session for this user; they override the
            // server values, and the difference is rebuilt so that they are sent again.
            var dataToSyncJsonString = SecurePlayerPrefs.GetString(GetUserKey(userDataToSyncKey),
                                                                   string.Empty);
            if (!string.IsNullOrEmpty(dataToSyncJsonString))
            {
                var dataToSync = BranchThirdParty_MiniJSON.Json.Deserialize(dataToSyncJsonString) as Dictionary<string, object>;
                foreach (string key in dataToSync.Keys)
                {
                    localUserData[key] = dataToSync[key];
                }
                UpdateUserDataToSync();
            }
        }


        void InitializeStatistics(Dictionary<string, int> statistics)
        {
            foreach (string key in statistics.Keys)
            {
                remoteStatistics[key] = statistics[key];
                localStatistics[key] = statistics[key];
            }

            // Same restore as for user data; statistic values read back from JSON may be another
            // numeric type, which the Convert.ToInt32 comparisons accept.
            var dataToSyncJsonString = SecurePlayerPrefs.GetString(GetUserKey(statisticsToSyncKey),
                                                                   string.Empty);
            if (!string.IsNullOrEmpty(dataToSyncJsonString))
            {
                var dataToSync = BranchThirdParty_MiniJSON.Json.Deserialize(dataToSyncJsonString) as Dictionary<string, object>;
                foreach (string key in dataToSync.Keys)
                {
                    localStatistics[key] = dataToSync[key];
                }
                UpdateStatisticsToSync();
            }
        }


        /// <summary>
        /// A null user id makes GetUserKey use 'Guest' and keeps the synchronizer stopped.
        /// </summary>
        public void SignedInAsGuest()
        {
            SignedIn(null, new Dictionary<string, string>(), new Dictionary<string, int>());
        }


        /// <summary>
        /// Stops syncing before the user id is cleared; pending changes, written by Save first if
        /// not yet written, stay in storage under the old user's key.
        /// </summary>
        public void SignedOut()
        {
            if (userId != null)
            {
                synchronizer.SignedOut();
            }

            if (isDirty)
            {
                Save();
            }

            // The clearing comes after the save because Save reads both to-sync sets and
            // GetUserKey reads userId.
            userId = null;
            remoteUserData.Clear();
            localUserData.Clear();
            userDataToSync.Clear();

            remoteStatistics.Clear();
            localStatistics.Clear();
            statisticsToSync.Clear();

            isDirty = false;
        }


        public void SetString(string key, string value)
        {
            Set(key, value);
        }


        public void SetInt(string key, int value)
        {
            // SetInt("k", 7) stores "7", which GetInt parses back to 7.
            Set(key, value.ToString());
        }


        /// <summary>
        /// float.ToString and float.Parse both use the current culture, so a value read back on the
        /// same device matches the one written.
        /// </summary>
        public void SetFloat(string key, float value)
        {
            Set(key, value.ToString());
        }


        public void SetBool(string key, bool value)
        {
            // Stores "True" or "False", which bool.Parse in GetBool accepts.
            Set(key, value.ToString());
        }


        public string GetString(string key, string defaultValue = "")
        {
            // A key stored with a null value counts as missing and returns defaultValue.
            return (localUserData.ContainsKey(key) && localUserData[key] != null) ? (localUserData[key] as string) : defaultValue;
        }


        public int GetInt(string key, int defaultValue = 0)
        {
            // Throws if the stored string is not an integer, for example a value written by
            // SetFloat.
            return (localUserData.ContainsKey(key) && localUserData[key] != null) ? int.Parse(localUserData[key] as string) : defaultValue;
        }


        public float GetFloat(string key, float defaultValue = 0f)
        {
            return (localUserData.ContainsKey(key) && localUserData[key] != null) ? float.Parse(localUserData[key] as string) : defaultValue;
        }


        public bool GetBool(string key, bool defaultValue = false)
        {
            return (localUserData.ContainsKey(key) && localUserData[key] != null) ? bool.Parse(localUserData[key] as string) : defaultValue;
        }


        void Set(string key, string value)
        {
            // Writing the same value again returns early, so it neither rebuilds the difference
            // nor marks the state dirty.
            if (localUserData.ContainsKey(key) && (localUserData[key] as string) == value)
            {
                return;
            }

            localUserData[key] = value;
            UpdateUserDataToSync();
        }


        /// <summary>
        /// Clears the whole SecurePlayerPrefs store, including every user's pending differences and
        /// the snapshot; the in-memory layers are left as they are.
        /// </summary>
        public void DeleteAll()
        {
            SecurePlayerPrefs.DeleteAll();
        }


        /// <summary>
        /// Writes only the pending differences, under the current user's key; Update calls this
        /// when isDirty is set.
        /// </summary>
        public void Save()
        {
            SecurePlayerPrefs.SetString(GetUserKey(userDataToSyncKey), BranchThirdParty_MiniJSON.Json.Serialize(userDataToSync));
            SecurePlayerPrefs.SetString(GetUserKey(statisticsToSyncKey), BranchThirdParty_MiniJSON.Json.Serialize(statisticsToSync));
            SecurePlayerPrefs.Save();
        }


        public Dictionary<string, object> UserDataToSync()
        {
            // Returns a copy, so edits made while a request is in flight do not change the
            // synchronizer's batch.
            return new Dictionary<string, object>(userDataToSync);
        }


        public Dictionary<string, object> StatisticsToSync()
        {
            return new Dictionary<string, object>(statisticsToSync);
        }


        /// <summary>
        /// Runs when a user-data batch succeeds. The owed '#add-lives' amount in the local layer is
        /// reduced by the amount sent, which keeps anything added in the meantime: owed 5 and sent
        /// 3 leaves "2" to send next round, while owed 3 and sent 3 removes the key. The server's
        /// total lives, if returned, goes into both layers so it does not show as a difference. The
        /// difference is not rebuilt here; UserDataSynchronized, which the synchronizer calls next,
        /// does that.
        /// </summary>
        public void HandleCommandsResult(Dictionary<string, object> dataSent, JsonObject result)
        {
            if (dataSent.ContainsKey(addLivesCommandKey) && localUserData.ContainsKey(addLivesCommandKey))
            {
                var owedAmount = Convert.ToInt32(localUserData[addLivesCommandKey]);
                var sentAmount = Convert.ToInt32(dataSent[addLivesCommandKey]);

                var newRemainder = owedAmount - sentAmount;
                if (newRemainder != 0)
                {
                    localUserData[addLivesCommandKey] = newRemainder.ToString();
                }
                else
                {
                    localUserData.Remove(addLivesCommandKey);
                }

                if (result.ContainsKey(totalLivesKey))
                {
                    string totalLives = result[totalLivesKey].ToString();
                    localUserData[totalLivesKey] = totalLives;
                    remoteUserData[totalLivesKey] = totalLives;
                }
            }
        }


        /// <summary>
        /// A local key is sent when remote lacks it or holds a different string. A key present only
        /// in remote is not sent, so removing a local key never asks the server to delete it.
        /// Example: remote {a:"1", c:"3"} and local {a:"2", b:"x"} give {a:"2", b:"x"}.
        /// </summary>
        void UpdateUserDataToSync()
        {
            userDataToSync.Clear();
            foreach (string key in remoteUserData.Keys)
            {
                if (localUserData.ContainsKey(key) &&
                    (localUserData[key] as string) != (remoteUserData[key] as string))
                {
                    userDataToSync[key] = localUserData[key];
                }
            }
            foreach (string key in localUserData.Keys)
            {
                if (!remoteUserData.ContainsKey(key))
                {
                    userDataToSync[key] = localUserData[key];
                }
            }

            // Runs on every rebuild, whichever key changed.
            User.Data.NotifyLivesUpdated();

            isDirty = true;
        }


        /// <summary>
        /// Same rule as for user data but compares the values as ints, so an int 5 and a long 5
        /// count as equal.
        /// </summary>
        void UpdateStatisticsToSync()
        {
            statisticsToSync.Clear();
            foreach (string key in remoteStatistics.Keys)
            {
                if (localStatistics.ContainsKey(key) &&
                    Convert.ToInt32(localStatistics[key]) != Convert.ToInt32(remoteStatistics[key]))
                {
                    statisticsToSync[key] = localStatistics[key];
                }
            }
            foreach (string key in localStatistics.Keys)
            {
                if (!remoteStatistics.ContainsKey(key))
                {
                    statisticsToSync[key] = localStatistics[key];
                }
            }

            isDirty = true;
        }


        public bool IsThereDataToSave()
        {
            // Polled every frame by the synchronizer's loop to decide when to send.
            return userDataToSync.Count > 0 || statisticsToSync.Count > 0;
        }


        /// <summary>
        /// Records the sent values as being on the server. '#' command keys are skipped so they
        /// stay pending until HandleCommandsResult removes them. The snapshot is saved before the
        /// difference is rebuilt, so LoadState restores the newer remote layer.
        /// </summary>
        public void UserDataSynchronized(Dictionary<string, object> userData)
        {
            foreach (string key in userData.Keys)
            {
                if (!key.StartsWith("#"))
                {
                    remoteUserData[key] = userData[key];
                }
            }

            SaveState();

            UpdateUserDataToSync();
        }


        /// <summary>
        /// Every sent entry becomes remote; a value changed again during the request still differs
        /// from it and is sent in the next round.
        /// </summary>
        public void StatisticsSynchronized(Dictionary<string, object> statistics)
        {
            foreach (string key in statistics.Keys)
            {
                remoteStatistics[key] = statistics[key];
            }

            SaveState();

            UpdateStatisticsToSync();
        }


        /// <summary>
        /// For example, userId "abc" and "userDataToSync" give "abc&gt;&gt;userDataToSync"; with no
        /// user the prefix is "Guest".
        /// </summary>
        public string GetUserKey(string key)
        {
            return (userId ?? "Guest") + ">>" + key;
        }


        /// <summary>
        /// Reads the guest's stored pending differences rather than the in-memory layers, so only
        /// what Save has written is moved. Each entry goes through SetString or SetStatistic for
        /// the current user, which makes it a difference to send, and then the guest keys are
        /// deleted.
        /// </summary>
        public void TransferGuestDataToCurrentAccount()
        {
            var guestUserData = GetGuestUserData();
            foreach (var data in guestUserData)
            {
                SetString(data.Key, data.Value);
            }

            var guestStatistics = GetGuestStatistics();
            foreach (var entry in guestStatistics)
            {
                SetStatistic(entry.Key, entry.Value);
            }

            DeleteGuestData();
        }


        Dictionary<string, string> GetGuestUserData()
        {
            var userData = new Dictionary<string, string>();

            var dataToSyncJsonString = SecurePlayerPrefs.GetString("Guest" + ">>" + userDataToSyncKey,
                                                                   string.Empty);
            if (!string.IsNullOrEmpty(dataToSyncJsonString))
            {
                var dataToSync = BranchThirdParty_MiniJSON.Json.Deserialize(dataToSyncJsonString) as Dictionary<string, object>;
                foreach (string key in dataToSync.Keys)
                {
                    // A value that is not a string becomes null here and then reads as missing in
                    // the getters.
                    userData[key] = dataToSync[key] as string;
                }
            }

            return userData;
        }


        Dictionary<string, int> GetGuestStatistics()
        {
            var statistics = new Dictionary<string, int>();

            var dataToSyncJsonString = SecurePlayerPrefs.GetString("Guest" + ">>" + statisticsToSyncKey,
                                                                   string.Empty);
            if (!string.IsNullOrEmpty(dataToSyncJsonString))
            {
                var dataToSync = BranchThirdParty_MiniJSON.Json.Deserialize(dataToSyncJsonString) as Dictionary<string, object>;
                foreach (string key in dataToSync.Keys)
                {
                    statistics[key] = Convert.ToInt32(dataToSync[key]);
                }
            }

            return statistics;
        }


        public void DeleteGuestData()
        {
            SecurePlayerPrefs.DeleteKey("Guest" + ">>" + userDataToSyncKey);
            SecurePlayerPrefs.DeleteKey("Guest" + ">>" + statisticsToSyncKey);
            SecurePlayerPrefs.Save();
        }


        /// <summary>
        /// Saving at most once per frame turns several setter calls into one write.
        /// </summary>
        void Update()
        {
            if (isDirty)
            {
                Save();
                isDirty = false;
            }
        }


        /// <summary>
        /// An unchanged value returns early without marking the state dirty.
        /// </summary>
        public void SetStatistic(string key, int value)
        {
            if (localStatistics.ContainsKey(key) &&
                    Convert.ToInt32(localStatistics[key]) == value)
            {
                return;
            }

            localStatistics[key] = value;
            UpdateStatisticsToSync();
        }


        public int GetStatistic(string key, int defaultValue = 0)
        {
            return (localStatistics.ContainsKey(key) && localStatistics[key] != null) ? Convert.ToInt32(localStatistics[key]) : defaultValue;
        }


        /// <summary>
        /// Expects the shape SaveState writes: userId plus the two remote layers, each as its own
        /// nested JSON string. The values are converted to string and int and passed to SignedIn,
        /// which also restores that user's pending differences.
        /// </summary>
        public void LoadState()
        {
            var jsonString = SecurePlayerPrefs.GetString(persistenceKey,
                                                                   string.Empty);
            var data = BranchThirdParty_MiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;

            var userId = Convert.ToString(data["userId"]);

            var remoteUserDataJsonString = Convert.ToString(data["remoteUserData"]);
            var remoteUserData = BranchThirdParty_MiniJSON.Json.Deserialize(remoteUserDataJsonString) as Dictionary<string, object>;

            var remoteStatisticsJsonString = Convert.ToString(data["remoteStatistics"]);
            var remoteStatistics = BranchThirdParty_MiniJSON.Json.Deserialize(remoteStatisticsJsonString) as Dictionary<string, object>;

            var newRemoteUserData = remoteUserData
                .Select(entry => new KeyValuePair<string, string>(entry.Key, Convert.ToString(entry.Value)))
                .ToDictionary(t => t.Key, t => t.Value);
            var newRemoteStatistics = remoteStatistics
                .Select(entry => new KeyValuePair<string, int>(entry.Key, Convert.ToInt32(entry.Value)))
                .ToDictionary(t => t.Key, t => t.Value);

            SignedIn(userId, newRemoteUserData, newRemoteStatistics);
        }


        /// <summary>
        /// Removes only the snapshot; the per-user pending differences are kept.
        /// </summary>
        public void DeleteSavedState()
        {
            SecurePlayerPrefs.DeleteKey(persistenceKey);
            SecurePlayerPrefs.Save();
        }


        /// <summary>
        /// Stores only the remote layers; local changes are in the per-user keys written by Save.
        /// </summary>
        public void SaveState()
        {
            var data = new Dictionary<string, object>();
            data["userId"] = userId;
            data["remoteUserData"] = BranchThirdParty_MiniJSON.Json.Serialize(remoteUserData);
            data["remoteStatistics"] = BranchThirdParty_MiniJSON.Json.Serialize(remoteStatistics);

            SecurePlayerPrefs.SetString(persistenceKey,
                                        BranchThirdParty_MiniJSON.Json.Serialize(data));
            SecurePlayerPrefs.Save();
        }
    }
}
