/*
 * Main menu screen that sends the player into each game mode, the settings, the stats or the
 * store. Every game-mode button goes through Selected, which records the mode and its gameplay
 * screen in GeneralProgress, before it pushes the next screen onto the screen stack. Right after a
 * login, the end of the transition-in shows the branch popup and then any recurring popup.
 * WillShowAPopup predicts that same outcome for MainMenuAnimation. Leaving the screen clears the
 * just-logged-in flag, so these popups appear only on the first visit after a login.
 */
using Core;
using Models;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class MainMenu : PhraseCrunchScreen
    {
        [SerializeField] private Button dailyChallengeButton;
        [SerializeField] private MainMenuAnimation anim;
        [SerializeField] private BranchPopupView branchPopupView;

        [SerializeField] private Introduction introductionScreen;
        [SerializeField] private PhraseCrunchScreen categoryScreen;
        [SerializeField] private PhraseCrunchScreen timeCrunchGameplayScreen;
        [SerializeField] private PhraseCrunchScreen levelCrunchGameplayScreen;
        [SerializeField] private PhraseCrunchScreen dailyChallengeRegularDayIntroduction;
        [SerializeField] private PhraseCrunchScreen dailyChallengeGameplayScreen;
        [SerializeField] private PhraseCrunchScreen levelSelectionScreen;
        [SerializeField] private PhraseCrunchScreen settingsScreen;
        [SerializeField] private PhraseCrunchScreen statsScreen;

        [SerializeField] private TransitionDefinition swipeFromRightTransition;


        //Unity
        public void OnEnable()
        {
            SetUpButtons();
        }

        public void OnDisable()
        {
            // The user singleton may not exist when the menu is disabled, so the flag is cleared
            // only if there is one.
            if (User.HasInstance())
            {
                user.RemoveJustLoggedInFlag();
            }
        }


        private void ShowRecurringPopupIfAny()
        {
            if (recurringPopups.MustShowAny())
            {
                recurringPopups.ShowFirst(() => {});
            }
        }


        private void SetUpButtons()
        {
            // Evaluated on every enable, so the button state follows progress made since the menu
            // was last shown.
            dailyChallengeButton.interactable = CanPlayDailyChallenge();
        }

        public bool CanPlayDailyChallenge()
        {
            // The daily challenge unlocks only after the introduction for at least one of the two
            // main modes has been shown, and only if the user allows it today.
            return (userData.WasLevelCrunchPopupShown() || userData.WasTimeCrunchPopupShown())
                && user.CanPlayDailyChallenge();
        }


        public void PlayAnimationFromStartOnEnable()
        {
            anim.PlayAnimationFromStartOnEnable();
        }

        public override void TransitionInEnded()
        {
            if (user.JustLoggedIn())
            {
                // Recurring popups are chained as the callback, so they wait until the branch
                // popup check has finished instead of showing on top of it.
                branchPopupView.Check(() => ShowRecurringPopupIfAny());
            }
        }

        public bool WillShowAPopup()
        {
            // Must mirror the conditions in TransitionInEnded; MainMenuAnimation uses this result
            // in OnEnable to skip straight to the idle animation when a popup is about to cover
            // the menu.
            return user.JustLoggedIn()
                && (branchPopupView.MustShow() || recurringPopups.MustShowAny());
        }

        public override void TransitionOutStarted()
        {
            anim.TransitionOutStarted();
        }


        //Buttons
        public void LevelCrunch()
        {
            // A new session is started before the mode is selected, so the level selection screen
            // opens on fresh session state.
            LevelCrunchProgress.Instance.NewSession();
            Selected(GeneralProgress.GameMode.levelCrunch, levelCrunchGameplayScreen, "level-crunch");
            ContinueToNextScreen(levelSelectionScreen, swipeFromRightTransition);
        }

        public void TimeCrunch()
        {
            // When a saved run exists the player picks Yes to resume it or No, which deletes the
            // save and starts over.
            if (TimeCrunchProgress.Instance.HasSavedProgress())
            {
                popup.Confirmation(Popup.Type.Alert2, "SAVED GAME", "Do you want to continue?", null, "Yes", () => StartTimeCrunchFromSavedGame(), "No", () => StartTimeCrunchNormally());
            }
            else
            {
                StartTimeCrunchNormally();
            }
        }

        private void StartTimeCrunchNormally()
        {
            // The save is deleted before NewGame so that a later launch does not offer to resume
            // the abandoned run.
            TimeCrunchProgress.Instance.DeleteSavedProgress();
            TimeCrunchProgress.Instance.NewGame();
            ContinueSettingUpTimeCrunch(false, categoryScreen);
        }

        private void StartTimeCrunchFromSavedGame()
        {
            TimeCrunchProgress.Instance.LoadProgress(true);
            // A resumed run goes straight to gameplay when the save already holds a phrase;
            // otherwise the player still has to pick a category.
            ContinueSettingUpTimeCrunch(true, TimeCrunchProgress.Instance.HasPhrase() ? timeCrunchGameplayScreen : categoryScreen);
        }

        private void ContinueSettingUpTimeCrunch(bool forceSkipIntroduction, PhraseCrunchScreen nextScreen)
        {
            Selected(GeneralProgress.GameMode.timeCrunch, timeCrunchGameplayScreen, "time-crunch");

            // A resumed game never shows the introduction, even if the flag was never set.
            bool mustShowIntroduction = !userData.WasTimeCrunchPopupShown() && !forceSkipIntroduction;
            if (mustShowIntroduction)
            {
                // The third argument is true only when neither main-mode introduction has been
                // shown yet, which marks this as the player's very first mode introduction.
                // nextScreen is handed over so the introduction can continue to it.
                introductionScreen.Initialize("Welcome to\nTime Crunch", "In Time Crunch, each stage\ncontinues to increase in speed.\n\nTry to receive a high score\nbefore getting crunched!", !userData.WasLevelCrunchOrTimeCrunchPopupShown(), nextScreen);
                // The flag is set as soon as the introduction is pushed, so it is shown at most
                // once.
                userData.TimeCrunchPopupWasShown();
                screens.Push(introductionScreen);
            }
            else
            {
                ContinueToNextScreen(nextScreen);
            }
        }

        public void DailyChallenge()
        {
            DailyChallengeProgress.Instance.NewGame();
            Selected(GeneralProgress.GameMode.dailyChallenge, dailyChallengeGameplayScreen, "daily-challenge");
            Tapjoy.TrackEvent("daily-challenge-started", 0);
            userData.StartedDailyChallenge();
            // Weekly bonus days start with category selection; other days show the regular-day
            // introduction first.
            ContinueToNextScreen(DailyChallengeProgress.Instance.IsWeeklyBonus() ? categoryScreen : dailyChallengeRegularDayIntroduction);
        }

        private void Selected(GeneralProgress.GameMode gameMode, PhraseCrunchScreen gameplayScreen, string eventId)
        {
            // Leaderboards are marked dirty and the mode and gameplay screen are stored before any
            // screen is pushed, so later screens read the new mode.
            Tapjoy.TrackEvent(null, "new-game", eventId, null, 0);
            Leaderboards.Instance.SetDirty();
            GeneralProgress.Instance.SetGameMode(gameMode);
            GeneralProgress.Instance.GameplayScreen = gameplayScreen;
        }

        public void Settings()
        {
            screens.Push(settingsScreen, swipeFromRightTransition.Create());
        }

        public void Stats()
        {
            userData.StatsButtonPressed();
            screens.Push(statsScreen, swipeFromRightTransition.Create());
        }

        public void Store()
        {
            Singleton<Store>.Instance.Show(null);
        }


        private void ContinueToNextScreen(PhraseCrunchScreen screen, TransitionDefinition transitionDefinition = null)
        {
            // With no transition definition, null is pushed and the screen stack applies its
            // default transition.
            screens.Push(screen, transitionDefinition != null ? transitionDefinition.Create() : null);
        }


        //Helpers
        private RecurringPopups recurringPopups { get { return RecurringPopups.Instance; } }
    }
}
