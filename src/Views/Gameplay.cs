/*
 * Base for gameplay screens that owns the inGame flag. Play starts when the screen's transition
 * ends, unless the screen is coming back from the store. GameEnded ends the view's game and clears
 * the flag, and showing or hiding the store pauses or resumes play. Subclasses decide what winning
 * and losing lead to.
 */
using Models;
using UnityEngine;

namespace Views
{
  public abstract class Gameplay : PhraseCrunchScreen
  {
    [SerializeField] protected GameplayView gameplayView;

    protected bool inGame;

    public abstract void Won(int crunchPoints);
    public abstract void Lost();

    public virtual void Replay()
    {
    }

    protected void GameEnded()
    {
      gameplayView.EndGame();
      inGame = false;
    }

    public override void TransitionInEnded()
    {
      // Returning from the store must not restart the round, so inGame and StartGame are set only
      // on a fresh entry.
      if(!WasShowingStore())
      {
        inGame = true;
        gameplayView.StartGame();
      }
    }

    public override void OnShowStore()
    {
      gameplayView.PauseGame();
    }

    public override void OnHideStore()
    {
      gameplayView.ResumeGame();
    }
  }
}
