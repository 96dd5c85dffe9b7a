/*
 * Runs a coroutine loop that waits until PersistenceManager has pending differences, sends at most
 * ten user-data entries and ten statistics per round through the current RemoteDataProvider, and
 * waits for both replies before pausing. syncsLeft counts the outstanding requests and each
 * callback decrements it, while signOuts lets a callback tell whether a sign-out has happened
 * since its batch was sent. The pause is secondsBetweenSyncs normally and
 * secondsBetweenSyncsAfterFailure after a failed request. Entries whose request failed stay
 * pending in the manager, so they are sent again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using System;
using PlayFab.Json;
using UnityEngine.Events;

namespace Core
{
	public class PersistentDataSynchronizer : MonoBehaviour
	{
		const int maxDataUpdatesPerRequest = 10;

        [SerializeField]
        float secondsBetweenSyncs = 5.0f;
        [SerializeField]
        float secondsBetweenSyncsAfterFailure = 30.0f;

        PersistenceManager persistenceManager;
        RemoteDataProvider remoteDataProvider;

        int syncsLeft;
        bool wereThereAnyFailures;
        /// <summary>
        /// Counts sign-outs, so replies to a batch sent before one no longer count.
        /// </summary>
        int signOuts;

        List<string> atomicKeys;


        public void SetAtomicKeys(List<string> keys)
        {
            this.atomicKeys = keys;
        }


        /// <summary>
        /// The PersistenceManager and RemoteDataProviders instances must exist by the time this
        /// Awake runs.
        /// </summary>
        public void Awake()
        {
            persistenceManager = PersistenceManager.Instance;
            remoteDataProvider = RemoteDataProviders.Instance.Current;
        }


        public void SignedIn()
        {
            StartCoroutine(SyncLoop());
        }


        /// <summary>
        /// Stops the loop and any pending wait; replies that arrive later are ignored.
        /// </summary>
        public void SignedOut()
        {
            StopAllCoroutines();
            syncsLeft = 0;
            signOuts++;
        }


        IEnumerator SyncLoop()
        {
            // Delays the first send by one frame after SignedIn.
            yield return null;

            syncsLeft = 0;

            while (true)
            {
                while (!persistenceManager.IsThereDataToSave())
                {
                    yield return null;
                }

                yield return StartCoroutine(Sync());

                yield return new WaitForSeconds(wereThereAnyFailures ? secondsBetweenSyncsAfterFailure
                                                                     : secondsBetweenSyncs);
            }
        }


        IEnumerator Sync()
        {
            wereThereAnyFailures = false;

            if (persistenceManager.IsThereDataToSave())
            {
                var userData = Take(persistenceManager.UserDataToSync(), maxDataUpdatesPerRequest);
                var statistics = Take(persistenceManager.StatisticsToSync(), maxDataUpdatesPerRequest);

                // Captured for each batch; a callback acts only if no SignedOut has run since,
                // which also keeps it from decrementing a later loop's counter.
                int signOutsBefore = signOuts;

                // One count per request actually sent: 2 when both sets have entries, 1 when only
                // one has.
                syncsLeft = 0;
                if (userData.Count > 0) syncsLeft += 1;
                if (statistics.Count > 0) syncsLeft += 1;

                if (userData.Count > 0)
                {
                    remoteDataProvider.UpdateUserDataWithCommands(userData, result =>
                    {
                        if (signOuts == signOutsBefore) UserDataUpdated(userData, result);
                    }, (error, message) => { if (signOuts == signOutsBefore) UserDataUpdateFailed(error, message); });
                }

                if (statistics.Count > 0)
                {
                    // !!! Convert dictionaries to target types (remove risk of type mismatch)
                    var stats = new Dictionary<string, int>();
                    // The request gets an int dictionary, while the success callback passes the
                    // original object values to the manager.
                    foreach (var entry in statistics)
                    {
                        stats[entry.Key] = Convert.ToInt32(entry.Value);
                    }

                    remoteDataProvider.UpdatePlayerStatistics(stats, () =>
                    {
                        if (signOuts == signOutsBefore) StatisticsUpdated(statistics);
                    }, (error, message) => { if (signOuts == signOutsBefore) StatisticsUpdateFailed(error, message); });
                }


                // Sync ends only after every request sent above has called back, whether it
                // succeeded or failed.
                while (syncsLeft > 0)
                {
                    yield return null;
                }
            }
        }


        /// <summary>
        /// HandleCommandsResult must run first: it adjusts the owed lives amount, and
        /// UserDataSynchronized then rebuilds the difference from the adjusted value.
        /// </summary>
        void UserDataUpdated(Dictionary<string, object> dataSent, JsonObject result)
        {
            persistenceManager.HandleCommandsResult(dataSent, result);
            persistenceManager.UserDataSynchronized(dataSent);
            syncsLeft--;
        }


        void UserDataUpdateFailed(PlayFabError error, string message)
        {
            // Only switches the loop to the longer pause; the unsent entries remain in the
            // manager's difference.
            wereThereAnyFailures = true;
            syncsLeft--;
        }


        void StatisticsUpdated(Dictionary<string, object> statistics)
        {
            persistenceManager.StatisticsSynchronized(statistics);
            syncsLeft--;
        }


        void StatisticsUpdateFailed(PlayFabError error, string message)
        {
            wereThereAnyFailures = true;
            syncsLeft--;
        }


        /// <summary>
        /// At or under the amount, the input itself is returned. Above it, if any atomic key is
        /// present, the keys are sorted atomic-first and the first amount are kept: 12 keys with 2
        /// atomic give both atomic keys plus 8 others. Otherwise the first amount entries in
        /// dictionary order are kept. atomicKeys must be set before a batch exceeds the limit.
        /// </summary>
        Dictionary<string, object> Take(Dictionary<string, object> input, int amount)
        {
            if (input.Count() <= amount)
            {
                return input;
            }

            if (input.Keys.Any(key => atomicKeys.Contains(key)))
            {
                var keys = input.Keys.ToList();
                keys.Sort(CompareKeys);

                keys = keys.Take(amount).ToList();
                return input
                    .Where(entry => keys.Contains(entry.Key))
                    .ToDictionary(e => e.Key,
                                  e => e.Value);
            }

            return input
                .Take(amount)
                .ToDictionary(e => e.Key,
                              e => e.Value);
        }


        /// <summary>
        /// Only puts atomic keys ahead of the rest; keys of the same kind compare equal.
        /// </summary>
        int CompareKeys(string key1, string key2)
        {
            return atomicKeys.Contains(key2).CompareTo(atomicKeys.Contains(key1));
        }


        /// <summary>
        /// Joins the keys with a trailing comma, so {a, b} gives "a,b,".
        /// </summary>
        string Show(Dictionary<string, object> dict)
        {
            string message = string.Empty;

            foreach (var key in dict.Keys)
            {
                message += key + ",";
            }

            return message;
        }
    }
}
