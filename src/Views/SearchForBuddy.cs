/*
 * Looks up another player by username or email through the remote data provider. It then loads the
 * user's friend list to mark whether the result is already a buddy, and shows that result in a
 * single item view. The item is hidden on enable and appears only after a successful lookup, so a
 * failed search leaves it hidden unless an earlier result is still shown.
 */
using Core;
using Models;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class SearchForBuddy : PhraseCrunchScreen
    {
        [SerializeField] private InputField search;
        [SerializeField] private AddBuddyItemView item;

        //Unity
        public void OnEnable()
        {
            Util.ClearInputFields(search);
            item.gameObject.SetActive(false);
        }

        public override void TransitionInEnded()
        {
            Util.SelectAndActivate(search);
        }


        //Event handlers
        public void Search()
        {
            // An empty or all-space query does nothing at all.
            if (!string.IsNullOrEmpty(SearchText))
            {
                popup.Processing();

                string q = SearchText;
                // Any text containing "@" is sent as an email; text without spaces is sent as a
                // username. For example "sam@x" is an email, "sam_1" is a username, and "sam one"
                // is rejected.
                if (q.Contains("@"))
                {
                    Request(null, q, UserFound, SearchFailed);
                }
                else if (!q.Contains(" "))
                {
                    Request(q, null, UserFound, SearchFailed);
                }
                else
                {
                    popup.UserError("Please enter a valid username or email address.");
                }
            }
        }

        private void Request(string username, string email, System.Action<UserAccountInfo> onSuccess, System.Action<PlayFabError, string> onFailure)
        {
            RemoteDataProviders.Instance.Current.FindUser(username, email, onSuccess, onFailure, false);
        }

        private void UserFound(UserAccountInfo accountInfo)
        {
            // A search that finds the user's own account is reported as "User not found."
            if (accountInfo.PlayFabId == user.PlayFabID())
            {
                SearchFailed(null, "User not found.");
            }
            else
            {
                // Check whether this user is already a friend
                RemoteDataProviders.Instance.Current.GetPlayFabFriends(friends => SearchSucceeded(friends, accountInfo), SearchFailed, false);
            }
        }

        private void SearchSucceeded(List<FriendInfo> friends, UserAccountInfo accountInfo)
        {
            popup.Hide();
            // Matching is by PlayFab ID, so the result is marked as a friend only when its ID
            // appears in the friend list.
            var isFriend = friends.Any(friend => friend.FriendPlayFabId == accountInfo.PlayFabId);
            var foundUser = new AddBuddyItem(accountInfo.PlayFabId, accountInfo.Username, isFriend);
            item.Initialize(foundUser);
            item.gameObject.SetActive(true);
        }

        private void SearchFailed(PlayFabError error, string message)
        {
            // The message comes from the failing request or from UserFound, and it is shown after
            // the processing popup has been hidden.
            popup.Hide(() => popup.Alert(Popup.Type.Alert1, "SEARCH FAILED", message, null, null, null, true));
        }


        //Helpers
        private string SearchText { get { return search.text.Trim(); } }
    }
}
