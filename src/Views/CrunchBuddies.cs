/*
 * Shows a tabbed buddies leaderboard in which the tab button, tab box and LeaderboardView at the
 * same list index belong together. Selecting a tab disables that button, shows its box, hides
 * every other view and calls Selected on the chosen one. ShowSpinner, ShowRetry and ShowList share
 * one private Show helper, so exactly one of the spinner, retry and list panels is visible after
 * each call. Unfriending starts from a list item, goes through the add/remove friend view, and its
 * completion callback hides the popup and drops the entry from the list. Enabling reopens the
 * first tab, and disabling clears the list.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using Models;
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
  public class CrunchBuddies : PhraseCrunchScreen
  {
    /// <summary>
    /// tabs, tabBoxes and views are parallel lists: tabBoxes and views need at least as many
    /// entries as tabs, or SelectTabView and Select index out of range.
    /// </summary>
    [SerializeField] List<Button> tabs;
    [SerializeField] List<GameObject> tabBoxes;
    [SerializeField] List<LeaderboardView> views;
    [SerializeField] BuddyInfoItems list;
    [SerializeField] GameObject spinner;
    [SerializeField] GameObject retry;
    [SerializeField] AddBuddyPopupView addBuddyPopupView;
    [SerializeField] AddRemoveFriendView addRemoveFriendView;
    [SerializeField] PhraseCrunchScreen manageBuddiesScreen;

    LeaderboardView currentView;

    public void Awake()
    {
      // Unfriend is handed to the list in Awake, so it is in place before OnEnable selects the
      // first tab.
      list.Initialize(Unfriend);
    }

    public void OnEnable()
    {
      Select(tabs[0]);
    }

    public void OnDisable()
    {
      list.Clear();
    }

    public override void TransitionInEnded()
    {
      addBuddyPopupView.Check();
    }

    public void Select(Button selectedButton)
    {
      // The list is cleared and hidden first so entries from the previous tab are not visible
      // after switching.
      list.Clear();
      list.gameObject.SetActive(false);
      SelectTabView(selectedButton);
      // IndexOf gives -1 for a button that is not in tabs, which makes this lookup throw.
      currentView = views[tabs.IndexOf(selectedButton)];
      ShowView(currentView);
    }

    void SelectTabView(Button selectedButton) {
      for (int i = 0; i < tabs.Count; i++)
      {
        Button tabButton = tabs[i];
        GameObject tabBox = tabBoxes[i];

        bool isUnselected = tabButton != selectedButton;

        tabButton.interactable = isUnselected;
        tabBox.SetActive(!isUnselected);
      }
    }

    void ShowView(LeaderboardView view)
    {
      foreach (var tabView in views)
      {
        tabView.gameObject.SetActive(false);
      }
      view.gameObject.SetActive(true);
      // Select sets currentView before calling ShowView, so currentView and view are the same
      // object here.
      currentView.Selected();
    }

    public void ShowList(List<PlayerLeaderboardEntry> entries)
    {
      // Clearing before adding makes each call replace the entries instead of appending, and
      // UpdateList runs once after all the adds.
      Show(false, false, true);
      list.Clear();
      foreach (PlayerLeaderboardEntry entry in entries)
      {
        list.Add(new BuddyInfoItem(entry.DisplayName, Util.ToLocalizedString(entry.StatValue), entry.PlayFabId));
      }
      list.UpdateList();
    }

    public void Manage()
    {
      screens.Push(manageBuddiesScreen);
    }

    public void Retry()
    {
      currentView.Retry();
    }

    public void Unfriend(BuddyInfoItemView item)
    {
      // The lambda captures the item so that Unfriended receives its model once removal completes.
      addRemoveFriendView.Remove(item.Model, () => { Unfriended(item.Model); });
    }

    void Unfriended(PlayFabUserModel model)
    {
      popup.Hide();
      // The entry is removed by the model's id rather than by the view item.
      list.Remove(model.PlayFabId);
    }

    public void ShowSpinner()
    {
      Show(true, false, false);
    }

    public void ShowRetry()
    {
      Show(false, true, false);
    }

    void Show(bool showSpinner, bool showRetry, bool showList)
    {
      spinner.SetActive(showSpinner);
      retry.gameObject.SetActive(showRetry);
      list.gameObject.SetActive(showList);
    }
  }
}
