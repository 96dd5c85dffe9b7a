/*
 * Stats screen. On enable it plays the signed-in or signed-out animation and fills in the name,
 * points, level and star progress, and high score. It also sets the account buttons and shows a
 * heart hint until a buddy has been added. Once the screen has transitioned in, two help popups
 * each appear once per user. They are chained, so the second waits for the first to close. Buttons
 * lead to Crunch Buddies (signed-in only), the game services dashboard, account creation, and
 * sign-out.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Models;
using TapjoyUnity;
using VoxelBusters.NativePlugins;

namespace Views
{
  public class Stats : PhraseCrunchScreen
  {
    [SerializeField]
    Text userName;

    [SerializeField]
    Text crunchPoints;

    [SerializeField]
    Text level;

    [SerializeField]
    Text stars;

    [SerializeField]
    Text highScore;

    [SerializeField]
    GameObject createAccount;

    [SerializeField]
    GameObject signOut;

    [SerializeField]
    GameObject crunchBuddiesHeart;

    [SerializeField]
    Text gameServicesLabel;

    [SerializeField]
    PhraseCrunchScreen crunchBuddiesScreen;

    [SerializeField]
    SignInOptions signInOptionsScreen;

    public void Awake()
    {
      gameServicesLabel.text = Util.GameServicesName();
    }

    public void OnEnable()
    {
      var animation = GetComponent<Animation>();
      // Each clip name must match a clip on this object's Animation component.
      var clip = user.IsSignedIn() ? "Stats signed in" : "Stats signed out";
      animation.Play(clip);
      userName.gameObject.SetActive(user.IsSignedIn());
      createAccount.SetActive(!user.IsSignedIn());
      if (user.IsSignedIn())
      {
        userName.text = user.Name();
      }
      crunchPoints.text = Util.ToLocalizedString(userData.CrunchPoints());
      // Example: 12 levels completed out of 60 shows "12/60", with the total tinted.
      level.text = userData.LastCompletedLevel() + "/<color=#bdbdbdff>" + Singleton<LevelCrunchProgress>.Instance.TotalLevels() + "</color>";
      stars.text = userData.Stars() + "/<color=#bdbdbdff>" + Singleton<LevelCrunchProgress>.Instance.TotalStars() + "</color>";
      highScore.text = Util.ToLocalizedString(userData.HighScore());
      signOut.SetActive(user.IsSignedIn());
      // The heart hint stays until HasAddedABuddy is set, which happens on the first successful
      // add.
      crunchBuddiesHeart.SetActive(!userData.HasAddedABuddy());
    }

    public override void TransitionInEnded()
    {
      CheckCrunchBuddiesPopup();
    }

    void CheckCrunchBuddiesPopup()
    {
      // Marked as shown before the alert, so it appears once. The track-progress check runs as the
      // alert's callback, or at once if this alert is skipped.
      if (!userData.WasCrunchBuddiesPopupShown())
      {
        userData.CrunchBuddiesPopupWasShown();
        popup.Alert(Popup.Type.Help, "CRUNCH BUDDIES", "This section shows your stats.\nClick '<b>Crunch Buddies</b>' to compare\nscores with friends.", CheckTrackProgressPopup, delay: true);
      }
      else
      {
        CheckTrackProgressPopup();
      }
    }

    void CheckTrackProgressPopup()
    {
      if (!userData.WasTrackProgressPopupShown())
      {
        userData.TrackProgressPopupWasShown();
        // Last popup in the chain, so there is no callback.
        popup.Alert(Popup.Type.Help, "TRACK PROGRESS", "Click '<b>" + Util.GameServicesName() + "</b>' to track achievements and see global leaderboards.", delay: true);
      }
    }

    public void CrunchBuddies()
    {
      if (user.IsSignedIn())
      {
        screens.Push(crunchBuddiesScreen);
      }
      else
      {
        popup.UserError("Create an account to access this section.");
      }
    }

    public void GameServices()
    {
      // Gives separate alerts for a device without the service and for a local player who is not
      // authenticated. The press is tracked in every case.
      if (NPBinding.GameServices.IsAvailable())
      {
        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
          ShowGameServicesDashboard();
        }
        else
        {
          popup.Alert(Popup.Type.Alert1, Util.GameServicesName().ToUpper() + " UNAVAILABLE", "Player is not signed in.", delay: true);
        }
      }
      else
      {
        popup.Alert(Popup.Type.Alert1, Util.GameServicesName().ToUpper() + " UNAVAILABLE", Util.GameServicesName() + " is not available\non this device.", delay: true);
      }
      Tapjoy.TrackEvent("game-center-pressed");
    }

    void ShowGameServicesDashboard()
    {
      // Errors from the native leaderboard and achievement views are ignored.
      Singleton<Popup>.Instance.Confirmation(Popup.Type.Alert2, Util.GameServicesName(), null, delegate { }, "Leaderboards", () =>
          {
            NPBinding.GameServices.ShowLeaderboardUIWithID(null, eLeaderboardTimeScope.ALL_TIME, delegate (string error) { });
          }, "Achievements", () =>
          {
            NPBinding.GameServices.ShowAchievementsUI(delegate (string error) { });
          });
    }

    public void CreateAccount()
    {
      // Signs the current session out, then pushes sign-in options on top with play-as-guest
      // hidden.
      user.SignOut();
      signInOptionsScreen.ShowPlayAsGuestOnEnable(false);
      screens.Push(signInOptionsScreen);
    }

    public void SignOut()
    {
      popup.Confirmation(Popup.Type.Alert2, "LOGOUT", "Are you sure?", null, "Yes", () =>
      {
        user.SignOut();
        signInOptionsScreen.ShowPlayAsGuestOnEnable(true);
        // A confirmed logout replaces the whole screen stack with sign-in options, this time
        // offering play-as-guest.
        screens.PopAllAndPush(signInOptionsScreen);
      }, "No", delegate { });
    }
  }
}
