/*
 * Sends one SMS to several numbers with a single POST to the gateway's Message endpoint,
 * authenticated with the account id and token. The blocking RestSharp Execute runs on a worker
 * thread through Task.Run, while a coroutine checks it every frame and then calls onSuccess or
 * onFailure back on the main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core;
using RestSharp;
using RestSharp.Authenticators;
using UnityEngine;

namespace Views
{
    /// <summary>
    /// Sends invitations by SMS through the gateway's REST API: one message to all the numbers.
    /// </summary>
    public class PlivoManager : Singleton<PlivoManager>
    {
        [SerializeField]
        private string baseUrl = "https://api.plivo.com/";
        [SerializeField]
        private string authId = "YOUR_PLIVO_AUTH_ID";
        [SerializeField]
        private string authToken = "YOUR_PLIVO_AUTH_TOKEN";
        [SerializeField]
        private string sourceNumber = "YOUR_PLIVO_NUMBER";

        public void SendMessage(HashSet<string> numbers, string text, Action onSuccess, Action<IRestResponse> onFailure)
        {
            RestClient client = new RestClient(baseUrl);
            client.Authenticator = new HttpBasicAuthenticator(authId, authToken);
            RestRequest request = new RestRequest("v1/Account/{authId}/Message/", Method.POST);
            // Fills the {authId} placeholder in the path, so the request is sent to this account's
            // endpoint.
            request.AddUrlSegment("authId", authId);
            // dst carries every number in one string built by CreateListFrom, so all recipients
            // share one request.
            request.AddJsonBody(new Dictionary<string, string> { { "src", sourceNumber }, { "dst", CreateListFrom(numbers) }, { "text", text } });
            StartCoroutine(Send(Task.Run(() => client.Execute(request)), onSuccess, onFailure));
        }

        private IEnumerator Send(Task<IRestResponse> sending, Action onSuccess, Action<IRestResponse> onFailure)
        {
            yield return new WaitUntil(() => sending.IsCompleted);

            // Result does not block here, because the wait ended only once the task had completed;
            // if Execute threw, Result rethrows it wrapped in an AggregateException.
            IRestResponse response = sending.Result;
            if (response.IsSuccessful)
            {
                onSuccess();
            }
            else
            {
                onFailure(response);
            }
        }

        /// <summary>
        /// The destinations as the gateway takes them, separated by '&lt;'.
        /// </summary>
        public string CreateListFrom(HashSet<string> numbers)
        {
            // For example, {"+100", "+200"} gives "+100<+200". HashSet order is not defined, so
            // neither is the order here, and an empty set gives an empty string.
            return string.Join("<", numbers);
        }
    }
}
