/*
 * Adds other users as friends or unfriends them, from either buddy list. Each public entry point
 * ignores the player's own id and asks for confirmation in a popup. After confirmation it shows a
 * processing popup while the current remote data provider sends the request. On success the
 * model's IsFriend is updated and leaderboards are marked dirty. On failure the popup is replaced
 * by an alert carrying the provider's message.
 */
using Core;
using Models;
using PlayFab;
using PlayFab.ClientModels;
using TapjoyUnity;
using UnityEngine;

namespace Views
{
  public class AddRemoveFriendView : MonoBehaviour
  {
    /// <summary>
    /// Lives granted once, on the player's first successful add.
    /// </summary>
    const int livesForAddingABuddy = 3;

    public void AddOrRemove(AddBuddyItemView item)
    {
      AddOrRemove(item.Model);
    }

    public void AddOrRemove(BuddyInfoItemView item)
    {
      AddOrRemove(item.Model);
    }

    public void AddOrRemove(PlayFabUserModel model)
    {
      // IsFriend picks the action, and a remove started here passes an empty success action.
      if (model.PlayFabId != Singleton<User>.Instance.PlayFabID())
      {
        if (model.IsFriend)
        {
          Remove(model, delegate { });
        }
        else
        {
          Add(model);
        }
      }
    }

    public void Add(PlayFabUserModel model)
    {
      if (model.PlayFabId != Singleton<User>.Instance.PlayFabID())
      {
        Tapjoy.TrackEvent("add-buddy-pressed");
        Singleton<Popup>.Instance.Confirmation(Popup.Type.Alert2, "ADD USER", "Are you sure you want to add '<b>" + model.Username + "</b>' as a friend?", null, "Yes", () =>
        {
          AddAsFriend(model);
        }, "No", delegate { });
      }
    }

    public void Remove(PlayFabUserModel model, System.Action onSuccess)
    {
      if (model.PlayFabId != Singleton<User>.Instance.PlayFabID())
      {
        Singleton<Popup>.Instance.Confirmation(Popup.Type.Alert2, "UNFRIEND", "Are you sure you want to unfriend '<b>" + model.Username + "</b>'?", null, "Yes", () =>
        {
          Unfriend(model, onSuccess);
        }, "No", delegate { });
      }
    }

    void AddAsFriend(PlayFabUserModel model)
    {
      Singleton<Popup>.Instance.Processing();
      // The model is captured in the success lambda so the result is applied to the same entry
      // that was confirmed.
      Singleton<RemoteDataProviders>.Instance.Current.AddFriend(model.PlayFabId, () => AddedAsFriend(model), AddAsFriendFailed);
    }

    void AddedAsFriend(PlayFabUserModel model)
    {
      var userData = User.Data;
      Singleton<Popup>.Instance.Hide();
      // For an AddBuddyItem this setter fires onUpdate, so a bound row switches to its remove
      // button.
      model.IsFriend = true;
      Singleton<Leaderboards>.Instance.SetDirty();

      // BuddyAdded records the first add, so later adds skip the reward and its congratulation
      // alert.
      if (!userData.HasAddedABuddy())
      {
        userData.BuddyAdded();
        userData.AddLives(livesForAddingABuddy);
        Singleton<Popup>.Instance.Alert(Popup.Type.Positive, "CONGRATS!", "You have been awarded\n<b>" + livesForAddingABuddy + " lives</b>!", delay: true);
      }

      Tapjoy.TrackEvent("add-buddy");
    }

    void AddAsFriendFailed(PlayFabError error, string message)
    {
      Singleton<Popup>.Instance.Hide();
      Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, "ADD USER FAILED", message, delay: true);
    }

    void Unfriend(PlayFabUserModel model, System.Action onSuccess)
    {
      Singleton<Popup>.Instance.Processing();
      Singleton<RemoteDataProviders>.Instance.Current.RemoveFriend(model.PlayFabId, () => Unfriended(model, onSuccess), UnfriendFailed);
    }

    void Unfriended(PlayFabUserModel model, System.Action onSuccess)
    {
      Singleton<Popup>.Instance.Hide();
      // Updates the model before onSuccess, so the caller sees the new friend status.
      model.IsFriend = false;
      Singleton<Leaderboards>.Instance.SetDirty();
      onSuccess();
    }

    void UnfriendFailed(PlayFabError error, string message)
    {
      Singleton<Popup>.Instance.Hide();
      Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, "UNFRIENDING FAILED", message, delay: true);
    }

  }
}
