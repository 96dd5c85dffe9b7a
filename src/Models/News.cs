/*
 * Polls the remote data provider for news while the user is signed in and keeps the last JSON
 * response. A coroutine loop sends a request and waits until the callback clears isChecking. It
 * then sleeps for updateInterval after a success or retryInterval after a failure. Sign-out stops
 * the loop and clears the data.
 */
using Core;
using PlayFab.Json;
using UnityEngine;

namespace Models
{
  public class News : Singleton<News>
  {
    public void SignedIn()
    {
      data = null;

      RequestToStartProcess();
    }

    public void SignedOut()
    {
      isChecking = false;
      requestSucceeded = false;
      data = null;

      StopAllCoroutines();
    }

    public bool IsChecking()
    {
      return isChecking;
    }

    public bool HasData()
    {
      return !(data == null);
    }

    private void OnApplicationPause(bool isPaused)
    {
      // On resume, the check restarts at once only when no request is in flight; a loop that is
      // sleeping between requests is replaced by a new one.
      if (!isPaused)
      {
        if (Core.Singleton<User>.Instance.IsSignedIn())
        {
          RequestToStartProcess();
        }
      }
    }

    private void RequestToStartProcess()
    {
      if (!isChecking)
      {
        isChecking = true;

        // Stopping first keeps only one loop running.
        StopAllCoroutines();
        StartCoroutine(CheckLoop());
      }
      else
      {
        D.Log("News: ignoring check request because it's already checking");
      }
    }

    private System.Collections.IEnumerator CheckLoop()
    {
      while (true)
      {
        isChecking = true;

        DoRequest();

        while (isChecking)
        {
          yield return null;
        }

        // With the default values, a successful fetch is repeated hourly and a failed one is
        // retried after two minutes.
        yield return new WaitForSeconds(requestSucceeded ? updateInterval : retryInterval);
      }
    }

    private void DoRequest()
    {
      Singleton<RemoteDataProviders>.Instance.Current.GetNews(RequestSucceeded, RequestFailed);
    }

    private void RequestSucceeded(JsonObject data)
    {
      // A null response is handled as a failure so the retry interval is used; a response that
      // arrives after sign-out stopped the check is dropped.
      if (data == null)
      {
        RequestFailed(null, null);
      }
      else if (isChecking)
      {
        isChecking = false;
        requestSucceeded = true;
        this.data = data;
      }
    }

    private void RequestFailed(PlayFab.PlayFabError error, string message)
    {
      D.Log("news request failed: " + message);
      isChecking = false;
      requestSucceeded = false;
    }

    public bool IsThereSale()
    {
      // The store-sale value is compared as text without regard to case, so true and True both
      // count.
      return HasData() && data["store-sale"].ToString().ToLower() == "true";
    }
    #region Private

    private bool isChecking;
    private bool requestSucceeded;
    private JsonObject data;

    [SerializeField]
    private float retryInterval = 120f;

    [SerializeField]
    private float updateInterval = 3600f;

    #endregion
  }
}
