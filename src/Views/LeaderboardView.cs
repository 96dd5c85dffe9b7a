/*
 * Shows the leaderboard in a container that switches between a spinner, an entry list and a retry
 * prompt. Download events are subscribed only while the component is enabled. Selecting or
 * retrying shows the spinner and starts a download unless one is already running, and the result
 * events swap in either the list or the retry prompt.
 */
using System.Collections.Generic;
using Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using UI = UnityEngine.UI;
using Core;
using Models;
using PlayFab.ClientModels;
using PlayFab;

namespace Views
{
public class LeaderboardView : MonoBehaviour
{
    [SerializeField]
    private CrunchBuddies container;

    [SerializeField]
    private Leaderboard leaderboard;

    public void OnEnable()
    {
        leaderboard.onDownload += RequestSucceeded;
        leaderboard.onDownloadFailed += RequestFailed;
    }

    public void OnDisable()
    {
        leaderboard.onDownload -= RequestSucceeded;
        leaderboard.onDownloadFailed -= RequestFailed;
    }

    public void Selected()
    {
        DoRequest();
    }

    public void Retry()
    {
        DoRequest();
    }

    private void DoRequest()
    {
        container.ShowSpinner();
        if (!leaderboard.IsDownloading())
        {
            leaderboard.Download();
        }
    }

    private void RequestSucceeded(List<PlayerLeaderboardEntry> entries)
    {
        container.ShowList(entries);
    }

    private void RequestFailed(PlayFabError error, string message)
    {
        container.ShowRetry();
    }
}
}
