using System;
using System.Collections;
using Core;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// Downloads one tab of a spreadsheet as text, through the spreadsheet service's export address.
    /// </summary>
    public class GoogleDocsDownloader : Singleton<GoogleDocsDownloader>
    {
        [SerializeField]
        private string baseUrl = "https://docs.google.com/spreadsheets/d/";

        /// <summary>
        /// Calls exactly one of the callbacks, once.
        /// </summary>
        public void Download(string fileId, string format, string gid, Action<string> onLoaded, Action onFailed)
        {
            StartCoroutine(DownloadInternal(baseUrl + fileId + "/export?format=" + format + "&gid=" + gid, onLoaded, onFailed));
        }

        private IEnumerator DownloadInternal(string url, Action<string> onLoaded, Action onFailed)
        {
            WWW www = new WWW(url);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                onLoaded(www.text);
            }
            else
            {
                D.Log("Download failed: " + url + ": " + www.error);
                onFailed();
            }
        }
    }
}
