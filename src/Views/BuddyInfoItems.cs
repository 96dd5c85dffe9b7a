/*
 * Scrolling list of BuddyInfoItem rows. It forwards unfriend requests from a row to a callback set
 * by Initialize, and can drop rows by user id.
 */
using System;
using Core;
using Models;

namespace Views
{
  public class BuddyInfoItems : CustomVerticalList<BuddyInfoItem>
  {
    Action<BuddyInfoItemView> onUnfriend;

    public void Initialize(Action<BuddyInfoItemView> onUnfriend)
    {
      this.onUnfriend = onUnfriend;
    }

    public void Unfriend(BuddyInfoItemView item)
    {
      // The player's own row is ignored. onUnfriend must have been set by Initialize first.
      if (item.PlayFabId != Singleton<User>.Instance.PlayFabID())
      {
        onUnfriend(item);
      }
    }

    public void Remove(string playFabId)
    {
      // Removes every row with that id, then redraws the list.
      items.RemoveAll(entry => entry.PlayFabId == playFabId);
      UpdateList();
    }
  }
}
