/*
 * After a level, this gives the rewards for all pending completed missions and then shows a chain
 * of reward popups, one after another, before running the caller's callback. Rewards and tracking
 * happen only when there is a current mission and there are pending completions. The current
 * mission gets a popup if it was completed without a reward before this check, and each awarded
 * mission that gives lives gets one too.
 */
using Core;
using System.Collections.Generic;
using System.Linq;
using TapjoyUnity;
using UnityEngine;
using Views;
using Models;

namespace Views
{
public class MissionCompletionView : Singleton<MissionCompletionView>
{
    [SerializeField]
    private PopupView popupView;

    [SerializeField]
    private HeartInPopup heart;

	public void Check(System.Action callback, int levelIndex)
	{
	    Missions missions = Missions.Instance;
	    List<Mission> missionsAwarded = new List<Mission>();
	    List<Mission> missionsToShowPopup = new List<Mission>();
	    if (missions.HasCurrentMission() && missions.HasPendingCompletedMissions())
	    {
	        Mission currentMission = missions.Current;
	        // This is read before the loop below hands out rewards, so it reflects the state at
	        // entry.
	        bool showPopupForCurrentMission = currentMission.WasCompleted() && !currentMission.WasRewardGiven();
	        missionsAwarded.AddRange(missions.PendingCompletedMissions);
	        foreach (Mission mission in missionsAwarded)
	        {
	            mission.GiveReward();
	            TrackEvents(mission, currentMission, showPopupForCurrentMission, levelIndex);
	        }
	        if (showPopupForCurrentMission)
	        {
                missionsToShowPopup.Add(currentMission);
	        }
	    }
	    foreach (Mission mission in missionsAwarded)
	    {
	        // Contains keeps the current mission from getting a second popup when it also gives
	        // lives.
	        if (mission.GivesLives() && !missionsToShowPopup.Contains(mission))
	        {
                missionsToShowPopup.Add(mission);
	        }
	    }
	    ShowPopupsFor(missionsToShowPopup, callback);
	}

    private void TrackEvents(Mission mission, Mission currentMission, bool showPopupForCurrentMission, int levelIndex)
    {
        Tapjoy.TrackEvent(null, "mission-completed", mission.Description(), "Level " + levelIndex);
        if (showPopupForCurrentMission)
        {
            Tapjoy.TrackEvent(null, "mission-popup", mission.Description(), currentMission.Description());
        }
    }

    private void ShowPopup(Mission mission, System.Action callback)
    {
        Popup.Instance.Show(Popup.Type.SmallFontSize, null, mission.DescriptionMultiline() + (mission.RewardDescription() != null ? "\n\n" + mission.RewardDescription() : string.Empty), false, callback, view : popupView);
        heart.Show(mission.GivesLives(), mission.LivesToReward());
        mission.PopupShown();
    }

    /// <summary>
    /// Recursive chain: each popup's close callback removes the first entry and recurses, and the
    /// caller's callback runs once the list is empty. The list passed in is emptied along the way.
    /// </summary>
    private void ShowPopupsFor(List<Mission> missions, System.Action callback)
    {
        if (missions.Count == 0)
        {
            callback();
        }
        else
        {
            ShowPopup(missions.First(), delegate {
                missions.RemoveAt(0);
                ShowPopupsFor(missions, callback);
            });
        }
    }
}
}
