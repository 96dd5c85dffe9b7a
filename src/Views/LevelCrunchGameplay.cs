/*
 * Level Crunch gameplay screen. On enable it either resumes a game in progress or builds a new
 * stage from the current phrase, the level progress singleton and the level parameters. Outcome
 * callbacks call GameEnded, report to progress, and then push the stage-win or level-lose screen,
 * or restart on this same screen. After a confirmation popup, they can instead return to the main
 * menu.
 */
using Core;
using Models;

namespace Views
{
    public class LevelCrunchGameplay : Gameplay
    {
        private LevelCrunchProgress progress;

        public void Awake()
        {
            progress = Singleton<LevelCrunchProgress>.Instance;
        }

        public void OnEnable()
        {
            // Re-enabling during a game resumes play, except when the store was showing, in which
            // case nothing is resumed here.
            if(inGame)
            {
                if(!WasShowingStore())
                {
                    gameplayView.ResumeGame();
                }
            }
            else
            {
                // The label shows the current stage over the level's stage count, for example
                // "2/5".
                gameplayView.SetStageLabel(progress.CurrentStage + "/" + progress.CurrentLevel.StageCount);

                var phrase = Singleton<GeneralProgress>.Instance.CurrentPhrase;
                // DifficultyStepUp is called once, and its result feeds both the blank-letter
                // count and the upper difficulty. The lower difficulty is computed with step 0,
                // which gives the view a range from that stage's base value to the stepped value.
                int difficultyStep = progress.DifficultyStepUp();
                int blankLetters = Singleton<LevelCrunchParameters>.Instance.LettersLeftBlank(progress.CurrentLevel.Index, progress.CurrentStage, phrase.Length, difficultyStep);
                int minDifficulty = Singleton<LevelCrunchParameters>.Instance.DifficultyNumberFor(progress.CurrentLevel.Index, progress.CurrentStage, 0);
                int maxDifficulty = Singleton<LevelCrunchParameters>.Instance.DifficultyNumberFor(progress.CurrentLevel.Index, progress.CurrentStage, difficultyStep);

                gameplayView.Initialize(phrase, blankLetters, progress.CrunchPointsEarnedSoFarInThisLevel, minDifficulty, maxDifficulty, difficultyStep);
                // Powerups are chosen for the phrase the view holds after Initialize, so this call
                // must follow Initialize.
                powerupSelector.SelectFor(gameplayView.GetPhraseInGameplay(), progress.CurrentLevel.Index, progress.CurrentStage);
            }
        }

        [UnityEngine.SerializeField] private Models.Powerups.PowerupSelectorLevelCrunch powerupSelector = null;
        [UnityEngine.SerializeField] private MainMenu mainMenuScreen = null;
        [UnityEngine.SerializeField] private Screen stageWinScreen = null;
        [UnityEngine.SerializeField] private Screen levelLoseScreen = null;

        /// <summary>
        /// Each outcome calls GameEnded first, then updates progress, then changes screens.
        /// </summary>
        public override void Won(int crunchPoints)
        {
            GameEnded();
            progress.StageWon(crunchPoints);
            screens.Push(stageWinScreen);
        }

        public override void Lost()
        {
            GameEnded();
            progress.StageLost();
            screens.Push(levelLoseScreen);
        }

        /// <summary>
        /// ReplaceWith is given this same screen, so the stage restarts on it after progress is
        /// reset for a replay.
        /// </summary>
        public override void Replay()
        {
            GameEnded();
            progress.Replay();
            screens.ReplaceWith(this);
        }

        /// <summary>
        /// The game is paused before the question. "Continue Crunching" resumes it. "Main Menu"
        /// ends the game, tells level progress it is exiting, restarts the main menu animation and
        /// pops back to the main menu.
        /// </summary>
        public override void GoBackRequested()
        {
            gameplayView.PauseGame();
            Singleton<Core.Popup>.Instance.Confirmation(Popup.Type.Alert2, null, "Do you wish to exit?\nAll current progress\nwill be lost.", null, "Continue Crunching", () =>
            {
                gameplayView.ResumeGame();
            }, "Main Menu", () =>
            {
                GameEnded();
                Singleton<LevelCrunchProgress>.Instance.Exiting();
                mainMenuScreen.PlayAnimationFromStartOnEnable();
                screens.PopTo(mainMenuScreen);
            }, null);
        }
    }
}
