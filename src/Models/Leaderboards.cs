/*
 * Marks every listed leaderboard dirty every refreshIntervalInSeconds and whenever the app resumes
 * from pause. Marking does not fetch anything; it only sends each board's next Download to the
 * server instead of its cache.
 */
using Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Models
{
    public class Leaderboards : Singleton<Leaderboards>
    {
        [SerializeField]
        private List<Leaderboard> leaderboards;

        [SerializeField]
        private float refreshIntervalInSeconds = 600f;

        public void Start()
        {
            StartCoroutine(SetDirtyRegularly());
        }

        public void Clear()
        {
            foreach (var leaderboard in leaderboards) leaderboard.Clear();
        }

        public void SetDirty()
        {
            foreach (var leaderboard in leaderboards) leaderboard.SetDirty();
        }

        public void OnApplicationPause(bool isPaused)
        {
            if (!isPaused)
            {
                SetDirty();
            }
        }

        /// <summary>
        /// Runs for the life of the component; with the default 600 seconds, boards go stale every
        /// ten minutes.
        /// </summary>
        private IEnumerator SetDirtyRegularly()
        {
            while (true)
            {
                yield return new WaitForSeconds(refreshIntervalInSeconds);
                SetDirty();
            }
        }
    }
}
