/*
 * Runs one daily challenge stage on the shared Gameplay base. On an enable with no game running,
 * it sets the stage label and initializes the view with the current phrase, a blank-letter count
 * from the stage's difficulty number and the points earned so far. While a game is running, it
 * resumes play unless the store was showing. Winning or losing records the result in the shared
 * progress. After the last stage it then pushes the end screen, and otherwise it advances and pops
 * back to the category screen.
 */
using Models;
using UnityEngine;
using Core;

namespace Views
{
  public class DailyChallengeGameplay : Gameplay
  {
    [SerializeField] MainMenu mainMenuScreen;
    [SerializeField] Core.Screen categoryScreen;
    [SerializeField] Core.Screen endScreen;

    DailyChallengeProgress progress;

    public void Awake()
    {
      progress = Singleton<DailyChallengeProgress>.Instance;
    }

    public void OnEnable()
    {
      if (inGame)
      {
        if(!WasShowingStore())
        {
          gameplayView.ResumeGame();
        }
      } else {
        // The label reads as current over total, for example "2/5".
        gameplayView.SetStageLabel(progress.CurrentStage + "/" + progress.NumStages);
        Phrases.Phrase phrase = Singleton<GeneralProgress>.Instance.CurrentPhrase;
        int difficultyNumber = progress.DifficultyNumberForCurrentStage();
        int blankLetters = Singleton<DailyChallengeParameters>.Instance.LettersLeftBlank(phrase.Length, difficultyNumber);
        // The difficulty number is passed as both intended and final with zero increase, so
        // ShowInfo prints a single difficulty line.
        gameplayView.Initialize(phrase, blankLetters, progress.CrunchPointsEarnedSoFar, difficultyNumber, difficultyNumber, 0);
      }
    }

    public override void Won(int crunchPoints)
    {
      // GameEnded stops the view's timers and clears inGame before the progress update and
      // navigation.
      GameEnded();
      progress.StageWon(crunchPoints);
      GoToNextStageOrEnd();
    }

    public override void Lost()
    {
      GameEnded();
      progress.StageLost();
      GoToNextStageOrEnd();
    }

    void GoToNextStageOrEnd()
    {
      if(progress.IsLastStage())
      {
        screens.Push(endScreen);
      } else {
        // Advance runs only when another stage remains.
        progress.Advance();
        screens.PopTo(categoryScreen);
      }
    }

    public override void GoBackRequested()
    {
      gameplayView.PauseGame();
      // Exiting pauses the game first, and "Continue Crunching" resumes it, so the timers do not
      // run behind the popup.
      popup.Confirmation(Core.Popup.Type.Alert2, null, "Do you wish to exit?", null, "Continue Crunching", () => {
        gameplayView.ResumeGame();
      }, "Main Menu", () => {
        GameEnded();
        mainMenuScreen.PlayAnimationFromStartOnEnable();
        screens.PopTo(mainMenuScreen);
      }, null);
    }
  }
}
