/*
 * Level-won screen. On a normal enable it fills in the level or world number, stars, high score
 * and points earned, chooses between the next-level and main-menu buttons, and plays the banner
 * sound. When re-entered, it instead snaps the animations to their final frames. Every exit action
 * (back, share, next level, main menu) goes through ShowPopupsAndDo, so pending popups, and from
 * level 5 on an ad, come first.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Models;

namespace Views
{
    public class LevelCrunched : PhraseCrunchScreenWithBackgroundAnimation
    {
        [SerializeField] private Text levelTitle = default(Text);
        [SerializeField] private Text levelNumber = default(Text);

        [SerializeField] private Text crunchPoints = default(Text);
        [SerializeField] private StarsNumber starsNumber = null;

        [SerializeField] private Text highScore = default(Text);

        [SerializeField] private LevelCrunchedShare share = null;

        [SerializeField] private GameObject nextLevelButton = default(GameObject);
        [SerializeField] private GameObject mainMenuButton = default(GameObject);

        [SerializeField] private LevelOverview levelOverview = null;

        [SerializeField] private LevelCrunchedAnimation anim = null;
        [SerializeField] private LevelCrunchedPopups popups = null;

        [SerializeField] private AudioSource bannerSoundEffect = default(AudioSource);


        [SerializeField] private LevelSelection levelSelectionScreen = null;
        [SerializeField] private MainMenu mainMenuScreen = null;

        [SerializeField] private TransitionDefinition transitionToLevelSelection = default(TransitionDefinition);

        private LevelCrunchProgress model;

        public void Awake()
        {
            model = Singleton<LevelCrunchProgress>.Instance;
        }

        public void OnEnable()
        {
            base.OnEnable();

            // HandleReentering picks one of the two setups; the re-entry path sets no texts or
            // buttons here.
            HandleReentering(OnEnableRegular, OnEnableReentering);
        }

        private void OnEnableRegular()
        {
            SetUpStats();
            SetUpButtons();

            bannerSoundEffect.Play();
        }

        private void OnEnableReentering()
        {
            // Uses the star count stored on starsNumber by the regular setup to pick which stars
            // end in their filled state.
            anim.StopAtEnd(starsNumber.starsNumber);
        }

        private void SetUpStats()
        {
            Level justMadeLevel = model.CurrentLevel;
            // When the level just beaten completes a world, the title becomes WORLD and the number
            // shows the world's index instead of the level's.
            levelTitle.text = model.JustBeatAWorld() ? "WORLD" : "LEVEL";
            levelNumber.text = model.JustBeatAWorld() ? justMadeLevel.GetWorld.Index.ToString() : justMadeLevel.Index.ToString();

            starsNumber.starsNumber = model.StarsForFinalTotalScore;
            
            // The high score comes from the level's stored crunch points, while the earned text
            // shows the total gathered in this play of the level.
            highScore.text = model.CurrentLevel.CrunchPoints.ToLocalizedString();
            crunchPoints.text = model.CrunchPointsEarnedSoFarInThisLevel.ToLocalizedString();
        }

        private void SetUpButtons()
        {
            // After the last level there is no next level, so only the main menu button is shown;
            // otherwise only the next-level button is shown.
            bool justPlayedLastLevel = model.JustPlayedLastLevel();
            nextLevelButton.SetActive(!justPlayedLastLevel);
            mainMenuButton.SetActive(justPlayedLastLevel);
        }

        public override void GoBackRequested()
        {
            ShowPopupsAndDo(() =>
            {
                levelSelectionScreen.CameFromBackButtonInLevelWinScreen();
                screens.PopTo(levelSelectionScreen, transitionToLevelSelection.Create());
            });
        }

        public void Share()
        {
            ShowPopupsAndDo(share.ShareFromButton);
        }

        public void ShareFromPopup()
        {
            share.ShareFromCrunchBuddiesPopup();
        }

        public void NextLevel()
        {
            ShowPopupsAndDo(() =>
            {
                // Both facts are read before AdvanceToNextLevel, so they describe the level just
                // beaten.
                bool wasUnlocked = model.JustUnlockedALevel();
                bool wasLastLevel = model.CurrentLevel.IsLastInWorld();
                model.AdvanceToNextLevel();

                // An unlock after the last level of a world is announced as a world unlock, and
                // any other unlock as a level unlock. With no unlock, neither is called.
                if(wasUnlocked)
                {
                    if(wasLastLevel)
                    {
                        levelSelectionScreen.JustUnlockedAWorld();
                    }
                    else
                    {
                        levelSelectionScreen.JustUnlockedALevel();
                    }
                }

                levelSelectionScreen.CameFromNextLevelButton();
                screens.PopTo(levelSelectionScreen);
            });
        }

        public void MainMenu()
        {
            ShowPopupsAndDo(() =>
            {
                mainMenuScreen.PlayAnimationFromStartOnEnable();
                screens.PopTo(mainMenuScreen);
            });
        }

        /// <summary>
        /// Returns 4.5, this screen's value for the base class's popup delay.
        /// </summary>
        protected override float PopupDelay()
        {
            return 4.5f;
        }

        /// <summary>
        /// Runs the popup checks first, and only when they finish does it continue to the callback.
        /// </summary>
        override protected void ShowPopups(System.Action callback)
        {
            popups.Check(() =>
            {
                // From level index 5 upward, the callback runs through the ad service; for
                // example, level 4 goes straight on to the callback.
                if(model.CurrentLevel.Index >= 5)
                {
                    Singleton<Ads>.Instance.ShowAdIfEnabled(callback);
                }
                else
                {
                    callback();
                }
            });
        }
    }
}
