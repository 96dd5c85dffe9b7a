using System.Collections.Generic;
using System.Linq;
using Core;
using Models;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Views
{
	/// <summary>
	/// Lists the player's Facebook friends who play, each with add or remove, once the account is
	/// linked to Facebook.
	/// </summary>
	public class AddFromFacebook : PhraseCrunchScreen
	{
		[SerializeField] private AddBuddyItems list = null;

		public void OnEnable()
		{
			popup.Processing();
			user.EnsureLinkedToFacebook(LoadFriends, LoadingFailed);
		}

		public void OnDisable()
		{
			list.Clear();
		}

		private void LoadFriends()
		{
			RemoteDataProviders.Instance.Current.GetFacebookFriends(facebookFriends =>
				// Matched by PlayFab ID against the buddies, as a search does.
				RemoteDataProviders.Instance.Current.GetPlayFabFriends(friends => Show(facebookFriends, friends), LoadingFailed),
				LoadingFailed);
		}

		private void Show(List<FriendInfo> facebookFriends, List<FriendInfo> friends)
		{
			list.Clear();
			foreach (FriendInfo friend in facebookFriends)
			{
				bool isFriend = friends.Any(buddy => buddy.FriendPlayFabId == friend.FriendPlayFabId);
				list.Add(new AddBuddyItem(friend.FriendPlayFabId, friend.Username, isFriend));
			}
			list.UpdateList();
			popup.Hide();
		}

		private void LoadingFailed(PlayFabError error, string message)
		{
			popup.Hide(() => popup.Alert(Popup.Type.Alert1, "LOADING LIST FAILED", message));
		}
	}
}
