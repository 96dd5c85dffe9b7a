/*
 * Caches one leaderboard's entries, identified by the serialized id, and reports them through the
 * onDownload and onDownloadFailed events. Download serves the cached list when it is present and
 * not dirty. Otherwise it asks the current remote data provider for a fresh one. The Leaderboards
 * manager marks boards dirty to force that refetch.
 */
using Core;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;

namespace Models
{
    public class Leaderboard : MonoBehaviour
    {
        private const int maxResultCount = 100;

        [SerializeField]
        private string id;

        public delegate void OnDownload(List<PlayerLeaderboardEntry> entries);
        public event OnDownload onDownload;

        public delegate void OnDownloadFailed(PlayFabError error, string message);
        public event OnDownloadFailed onDownloadFailed;

        private bool isDownloading;
        private bool isDirty;
        private List<PlayerLeaderboardEntry> entries;

        /// <summary>
        /// Enabling the component drops the cache, so the first Download after enabling always
        /// fetches.
        /// </summary>
        public void OnEnable()
        {
            Clear();
        }

        public void Clear()
        {
            isDownloading = false;
            isDirty = true;
            entries = null;
        }

        public bool IsDownloading()
        {
            return isDownloading;
        }

        /// <summary>
        /// Cached results raise onDownload synchronously inside this call; a fetch raises it later
        /// from the provider's callback.
        /// </summary>
        public void Download()
        {
            isDownloading = true;
            if (entries != null && !isDirty)
            {
                Downloaded();
            }
            else
            {
                // Requests up to maxResultCount entries, starting at position 0.
                Singleton<RemoteDataProviders>.Instance.Current.GetLeaderboard(
                    id,
                    0,
                    maxResultCount,
                    Downloaded,
                    DownloadFailed,
                    false
                );
            }
        }

        public void SetDirty()
        {
            isDirty = true;
        }

        private void Downloaded(List<PlayerLeaderboardEntry> entries)
        {
            this.entries = entries;
            Downloaded();
        }

        /// <summary>
        /// Only a successful answer clears isDirty. DownloadFailed leaves the flag set, so the next
        /// Download fetches again.
        /// </summary>
        private void Downloaded()
        {
            isDownloading = false;
            isDirty = false;
            if (onDownload != null) onDownload(entries);
        }

        private void DownloadFailed(PlayFabError error, string message)
        {
            isDownloading = false;
            if (onDownloadFailed != null) onDownloadFailed(error, message);
        }
    }
}
