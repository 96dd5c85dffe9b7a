/*
 * Time Crunch gameplay screen, driven by TimeCrunchProgress and TimeCrunchParameters and using the
 * ScreenManager singleton for navigation. On enable it resumes a running game or builds a new
 * stage from the current phrase. In a new stage, both the blank-letter count and the single
 * difficulty depend on whether a life was just used. Outcome callbacks end the game, report to
 * progress and push the stage result screen, or return to the main menu after confirmation.
 */
using System;
using Core;
using Models;

namespace Views
{
    public class TimeCrunchGameplay : Gameplay
    {
        private TimeCrunchProgress progress;

        public void Awake()
        {
            progress = Singleton<TimeCrunchProgress>.Instance;
        }

        public void OnEnable()
        {
            if (inGame)
            {
                // Re-enabling during a game resumes play, unless the store was showing.
                if (!WasShowingStore())
                {
                    gameplayView.ResumeGame();
                }
            }
            else
            {
                // The stage label is the stage number alone, with no total.
                gameplayView.SetStageLabel(progress.CurrentStage.ToLocalizedString());

                var phrase = Singleton<GeneralProgress>.Instance.CurrentPhrase;
                // The life-used flag is read for both values and cleared only after both reads, so
                // they see the same value.
                int blankLetters = Singleton<TimeCrunchParameters>.Instance.LettersLeftBlank(progress.CurrentStage, phrase.Length, progress.HasJustUsedALife);
                int difficulty = Singleton<TimeCrunchParameters>.Instance.DifficultyNumberFor(progress.CurrentStage, progress.HasJustUsedALife);
                progress.ClearLifeUsedFlag();

                // The same difficulty is passed as minimum and maximum with step 0, so the view
                // gets no difficulty range.
                gameplayView.Initialize(phrase, blankLetters, progress.CrunchPointsEarnedSoFar, difficulty, difficulty, 0);
                powerupSelector.SelectFor(gameplayView.GetPhraseInGameplay());
            }
        }

        [UnityEngine.SerializeField] private Models.Powerups.PowerupSelectorTimeCrunch powerupSelector = null;
        [UnityEngine.SerializeField] private MainMenu mainMenuScreen = null;
        [UnityEngine.SerializeField] private Screen stageWinScreen = null;
        [UnityEngine.SerializeField] private Screen stageLoseScreen = null;

        /// <summary>
        /// Win and loss both call GameEnded first, then update progress, then push their result
        /// screen.
        /// </summary>
        public override void Won(int crunchPoints)
        {
            GameEnded();
            progress.StageWon(crunchPoints);
            Singleton<ScreenManager>.Instance.Push(stageWinScreen);
        }

        public override void Lost()
        {
            GameEnded();
            progress.StageLost();
            Singleton<ScreenManager>.Instance.Push(stageLoseScreen);
        }

        /// <summary>
        /// "Continue Crunching" resumes the paused game. "Main Menu" ends it, notifies
        /// TimeCrunchProgress, restarts the main menu animation and pops back to the main menu.
        /// </summary>
        public override void GoBackRequested()
        {
            gameplayView.PauseGame();
            Singleton<Core.Popup>.Instance.Confirmation(Popup.Type.Alert2, null, "Do you wish to exit?",null, "Continue Crunching", () =>
            {
                gameplayView.ResumeGame();
            }, "Main Menu", () =>
            {
                GameEnded();
                Singleton<TimeCrunchProgress>.Instance.Exiting();
                mainMenuScreen.PlayAnimationFromStartOnEnable();
                Singleton<ScreenManager>.Instance.PopTo(mainMenuScreen);
            }, null);
        }
    }
}
