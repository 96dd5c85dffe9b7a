/*
 * Holds one user listed for adding as a buddy. Id and name are fixed at construction, and friend
 * status can change. Setting IsFriend fires onUpdate, so a row view bound to this model can redraw
 * its buttons.
 */
using Core;
using UnityEngine.Events;

namespace Views
{
  public class AddBuddyItem : PlayFabUserModel
  {
    string playFabId;
    string username;
    bool isFriend;

    public UnityEvent onUpdate;

    public AddBuddyItem(string playFabId, string username, bool isFriend)
    {
      this.playFabId = playFabId;
      this.username = username;
      this.isFriend = isFriend;
      onUpdate = new UnityEvent();
    }

    public string PlayFabId
    {
      get
      {
        return playFabId;
      }
    }

    public string Username
    {
      get
      {
        return username;
      }
    }

    public bool IsFriend
    {
      get
      {
        return isFriend;
      }
      set
      {
        // The event fires on every set, even when the value is unchanged.
        isFriend = value;
        onUpdate.Invoke();
      }
    }
  }
}
