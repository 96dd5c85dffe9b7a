/*
 * Posts a file as the multipart field "file" to the upload path under baseUrl and waits for the
 * reply in a coroutine. The trimmed reply text goes to onSuccess, or the error text goes to
 * onFailure.
 */
using System;
using System.Collections;
using Core;
using UnityEngine;

namespace Views
{
    /// <summary>
    /// Uploads a file and hands back the short public address the server answers.
    /// </summary>
    public class DataUploader : Singleton<DataUploader>
    {
        [SerializeField]
        private string baseUrl = "https://images.example/";

        public void UploadAndShortenUrl(string filename, byte[] data, Action<string> onSuccess, Action<string> onFailure)
        {
            WWWForm form = new WWWForm();
            // The part is always labelled as JPEG, whatever the bytes hold.
            form.AddBinaryData("file", data, filename, "image/jpeg");
            StartCoroutine(Upload(new WWW(baseUrl + "upload", form), onSuccess, onFailure));
        }

        private IEnumerator Upload(WWW www, Action<string> onSuccess, Action<string> onFailure)
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // Trimming removes surrounding whitespace, such as a trailing newline, from the
                // returned address.
                onSuccess(www.text.Trim());
            }
            else
            {
                onFailure(www.error);
            }
        }
    }
}
