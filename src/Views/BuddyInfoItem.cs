/*
 * Holds one entry of the buddy info list: a label that doubles as the username, an info line and a
 * user id. Every entry starts as a friend. Whether it is the signed-in player is worked out once
 * at construction, so IsMe does not follow later sign-in changes.
 */
using Core;

namespace Views
{
  public class BuddyInfoItem : PlayFabUserModel
  {
    string label;
    string info;
    string playFabId;
    bool isMe;
    bool isFriend;

    public BuddyInfoItem(string label, string info, string playFabId)
    {
      this.label = label;
      this.info = info;
      this.playFabId = playFabId;
      isFriend = true;
      // Compares against the player id at the moment of construction.
      isMe = Singleton<Models.User>.Instance.PlayFabID() == this.playFabId;
    }

    public string Username
    {
      get
      {
        return Label;
      }
    }

    public string Label
    {
      get
      {
        return label;
      }
    }

    public string Info
    {
      get
      {
        return info;
      }
    }

    public string PlayFabId
    {
      get
      {
        return playFabId;
      }
    }

    public bool IsMe
    {
      get
      {
        return isMe;
      }
    }

    public bool IsFriend
    {
      get
      {
        return isFriend;
      }
      // Unlike AddBuddyItem, changing this raises no event.
      set
      {
        isFriend = value;
      }
    }
  }
}
