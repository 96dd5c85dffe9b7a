/*
 * Defines the provider calls the rest of the code makes for sign-in, user data, statistics,
 * leaderboards, friends and news, each with success and failure callbacks. Every method here is a
 * virtual no-op: the void methods never call onSuccess or onFailure, and the getters return null,
 * so working behavior comes from a subclass that overrides them. RemoteDataProviders holds the
 * instance in use, which PersistentDataSynchronizer reads in Awake.
 */
using LitJson;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Core
{
    public class RemoteDataProvider : MonoBehaviour
    {
        public virtual void SignUpWithFacebook(string accessToken, System.Action onSuccess, Action<PlayFabError, string> onFailure) { }


        public virtual void AddUsernameAndPassword(string username, string email, string password, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        /// <summary>
        /// On success it hands back user data and statistics in the shapes
        /// PersistenceManager.SignedIn takes, plus the account info.
        /// </summary>
        public virtual void SignInWithFacebook(string accessToken, Action<Dictionary<string, string>, Dictionary<string, int>, UserAccountInfo> onSuccess, Action<PlayFabError, string> onFailure) { }


        public virtual void SignUp(string emailAddress, string username, string password, Action onSuccess, Action<PlayFabError, string> onFailure) { }


        public virtual void GetUserData(Action<Dictionary<string, string>> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void GetPlayerStatistics(Action<Dictionary<string, int>> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        /// <summary>
        /// The two UpdateUserData overloads differ only in value type: string here, object in the
        /// later one.
        /// </summary>
        public virtual void UpdateUserData(Dictionary<string, string> data, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        /// <summary>
        /// PersistentDataSynchronizer sends its int-converted statistics here and treats its batch
        /// as done only once one of the two callbacks runs.
        /// </summary>
        public virtual void UpdatePlayerStatistics(Dictionary<string, int> data, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        /// <summary>
        /// Returns the same data as the Facebook sign-in, without the account info.
        /// </summary>
        public virtual void SignIn(string username, string password, Action<Dictionary<string, string>, Dictionary<string, int>> onSuccess, Action<PlayFabError, string> onFailure) { }


        public virtual void SignOut() { }


        /// <summary>
        /// Null unless overridden.
        /// </summary>
        public virtual string PlayFabId()
        {
            return null;
        }


        public virtual string SessionTicket()
        {
            return null;
        }


        public virtual string Username()
        {
            return null;
        }


        public virtual void SendAccountRecoveryEmail(string email, Action onSuccess, Action<PlayFabError, string> onFailure) { }


        public virtual void UpdateUserData(Dictionary<string, object> data, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        /// <summary>
        /// Used by the synchronizer for user data, including '#'-prefixed command keys; the
        /// JsonObject passed to onSuccess is checked for a 'lives' total.
        /// </summary>
        public virtual void UpdateUserDataWithCommands(Dictionary<string, object> data, Action<JsonObject> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void GetUserAccountAndUserData(Action<Dictionary<string, string>, UserAccountInfo> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void GetAccountInfo(Action<UserAccountInfo> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void GetLeaderboard(string name, int startPosition, int maxResultCount, Action<List<PlayerLeaderboardEntry>> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void FindUser(string username, string email, Action<UserAccountInfo> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void AddFriend(string playFabId, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void RemoveFriend(string playFabId, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void GetPlayFabFriends(Action<List<FriendInfo>> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void GetFacebookFriends(Action<List<FriendInfo>> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void LinkFacebookAccount(string accessToken, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void UpdateUserTitleDisplayName(string name, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        public virtual void GetNews(Action<JsonObject> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false) { }


        /// <summary>
        /// No-ops here; PersistenceManager's LoadState, SaveState and DeleteSavedState do not call
        /// these.
        /// </summary>
        public virtual void LoadState() { }

        public virtual void SaveState() { }

        public virtual void DeleteSavedState() { }

    }
}
