/*
 * Drives a single phrase round. Initialize sets up the phrase, time bar and score state, and
 * StartGame reveals one letter per timer tick while the time bar runs. Pressing crunch stops the
 * reveal, records a score and opens the keyboard so the player can type the hidden letters. A
 * correct submit calls the owning screen's Won with the score. Otherwise the phrase is
 * autocompleted and, after a pause, Lost is called. In level crunch, a loss near the end of a
 * level can offer one continue per phrase; it reveals more letters, and the score at that moment
 * is saved so later play does not change the reported score.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;
using Core;
using System;

namespace Views
{
  public class GameplayView : MonoBehaviour
  {
    [SerializeField] Gameplay screen;

    [SerializeField] StarTracker starTracker;
    [SerializeField] TimeBar timeBar;
    [SerializeField] PhraseView phraseView;

    [SerializeField] Text category;
    [SerializeField] Text subCategory;
    [SerializeField] Text stage;
    [SerializeField] Text points;

    [SerializeField] Keyboard keyboardIphone;
    [SerializeField] Keyboard keyboardIpad;

    [SerializeField] CrunchPhraseButton crunchPhraseButtonIphone;
    [SerializeField] CrunchPhraseButton crunchPhraseButtonIpad;

    // This is used for the delay between letters when they're shown
    [SerializeField] Core.Timer showLetterTimer;

    [SerializeField] Core.Timer showRemainingLettersTimer;

    [SerializeField] Core.Timer showCompletePhraseTimer;

    [SerializeField] Core.PopupView showMoreLettersPopupView;
    [SerializeField] GameObject showMoreLettersPopupViewHeart;

    /// <summary>
    /// keyboard and crunchPhraseButton stay null until InitializePlatform picks the device
    /// variants, which both OnEnable and Initialize check for.
    /// </summary>
    Keyboard keyboard;
    CrunchPhraseButton crunchPhraseButton;
    Phrases.Phrase phrase;
    /// <summary>
    /// These values are kept only for the debug text built in ShowInfo.
    /// </summary>
    int minBlankLettersLeft, intendedDifficultyNumber, finalDifficultyNumber, difficultyIncrease;
    /// <summary>
    /// Set on the first wrong submit, so the extra time and the score update happen once per
    /// phrase.
    /// </summary>
    bool hasSubmittedAlready;
    /// <summary>
    /// Limits the continue offer to one per phrase; Initialize resets it.
    /// </summary>
    bool alreadyShownMoreLettersPopup;
    /// <summary>
    /// Set by the letter timer's completion callback, so it is true only when every scheduled
    /// letter was revealed before crunch stopped the timer.
    /// </summary>
    bool wereAllLettersAutocompletedBeforePressingCrunch;
    int currentScore;

    /// <summary>
    /// Non-null only while the store is open because the player had no lives; ResumeGame runs it
    /// instead of resuming the timers.
    /// </summary>
    Action askToContinueCallback;

    /// <summary>
    /// Once set, Score returns savedScore, and CrunchPhrase, SubmitFromUI and UpdateCurrentScore
    /// stop changing the stars.
    /// </summary>
    bool wasScoreSaved;
    int savedScore;

    const float secondsToShowCompletePhrase = 3;

    public void OnEnable()
    {
      if(keyboard == null)
      {
        // This happens with Daily Challenge, because it's never opened again if the user exits the game and comes back
        InitializePlatform();
      }

      // Handlers are added here and removed in OnDisable, so a disabled view gets no keyboard
      // input; keyboard is guaranteed set by the null check above.
      keyboard.onLetter += LetterTyped;
      keyboard.onBackspace += Backspace;
      keyboard.onSubmit += SubmitFromUI;
      // The star tracker is shown only in level crunch, matching UpdateCurrentScore, which updates
      // stars only there.
      starTracker.gameObject.SetActive(Singleton<GeneralProgress>.Instance.IsLevelCrunch());
    }

    public void OnDisable()
    {
      keyboard.onLetter -= LetterTyped;
      keyboard.onBackspace -= Backspace;
      keyboard.onSubmit -= SubmitFromUI;
    }

    public void Initialize(Phrases.Phrase phrase, int minBlankLettersLeft, int crunchPoints, int intendedDifficultyNumber, int finalDifficultyNumber, int difficultyIncrease)
    {
      Singleton<BranchIoManager>.Instance.EnsureShortUrlIsAvailable();

      this.phrase = phrase;
      this.minBlankLettersLeft = minBlankLettersLeft;
      this.intendedDifficultyNumber = intendedDifficultyNumber;
      this.finalDifficultyNumber = finalDifficultyNumber;
      this.difficultyIncrease = difficultyIncrease;

      if(keyboard == null)
      {
        InitializePlatform();
      }
      // The keyboard stays hidden until the crunch button's shake finishes in CrunchPhrase.
      keyboard.gameObject.SetActive(false);

      // The time bar gets three callbacks: reveal timeout goes to Lose, the red phase stops letter
      // flashing, and input timeout goes to InputPhraseTimedOut.
      timeBar.Initialize(ShowLettersTimedOut, RedTimeBarStarts, InputPhraseTimedOut, phraseView);

      category.text = phrase.catSubPair.category + " - ";
      subCategory.text = phrase.catSubPair.subCategory;
      phraseView.Initialize(phrase, minBlankLettersLeft);
      points.text = Util.ToLocalizedString(crunchPoints);
      crunchPhraseButton.Reset();
      // The saved score is cleared per phrase so a score kept by a previous continue isn't reused,
      // and before the stars reset, which skip a saved score.
      wasScoreSaved = false;
      savedScore = 0;
      UpdateCurrentScore(0, true);
      hasSubmittedAlready = false;
      alreadyShownMoreLettersPopup = false;
      wereAllLettersAutocompletedBeforePressingCrunch = false;
    }

    void InitializePlatform()
    {
      bool isIPad = Util.IsIPad();
      // The device check picks the keyboard and button once, and they are reused for the rest of
      // the view's life.
      keyboard = isIPad ? keyboardIpad : keyboardIphone;
      crunchPhraseButton = isIPad ? crunchPhraseButtonIpad : crunchPhraseButtonIphone;
      Animation anim = GetComponent<Animation>();
      // For example, an iPad in time crunch or daily challenge plays "Gameplay view iPad -
      // Expanded", and an iPhone in level crunch plays "Gameplay view iPhone".
      string animationName = (isIPad ? "Gameplay view iPad" : "Gameplay view iPhone") + (Singleton<GeneralProgress>.Instance.IsTimeCrunch() || Singleton<GeneralProgress>.Instance.IsDailyChallenge() ? " - Expanded" : string.Empty);
      anim.Play(animationName);
    }

    public void PauseGame()
    {
      timeBar.Pause();
      showLetterTimer.Pause();
      showRemainingLettersTimer.Pause();
      showCompletePhraseTimer.Pause();
      phraseView.Pause();
      keyboard.Pause();
    }

    public void ResumeGame()
    {
      // Lose stops every timer before asking to continue, so resuming in that state reopens the
      // prompt instead of restarting timers.
      if(askToContinueCallback != null)
      {
        askToContinueCallback();
        askToContinueCallback = null;
      } else {
        timeBar.Resume();
        showLetterTimer.Resume();
        showRemainingLettersTimer.Resume();
        showCompletePhraseTimer.Resume();
        phraseView.Resume();
        keyboard.Resume();
      }
    }

    public void StartGame()
    {
      StartFirstTimer(NumberOfLettersToShowOnFirstIteration());
    }

    void StartFirstTimer(int lettersToShow)
    {
      // The letter timer ticks lettersToShow times, calling ShowOneLetter each time and
      // AllLettersAutocompleted at the end, and the time bar gets the same total. For example, 0.5
      // seconds per letter with 8 letters gives a 4-second bar.
      showLetterTimer.Initialize(SecondsPerLetter(), AllLettersAutocompleted, lettersToShow, ShowOneLetter);
      showLetterTimer.Run();
      timeBar.GameStarted(TimeForFirstTimer(lettersToShow));
    }

    float TimeForFirstTimer(int lettersToShow)
    {
      return SecondsPerLetter() * lettersToShow;
    }

    int NumberOfLettersToShowOnFirstIteration()
    {
      return phraseView.NumberOfLettersToShowOnFirstIteration();
    }

    public void EndGame()
    {
      StopTimers();
      if(phraseView != null)
      {
        phraseView.Cleanup();
      }
    }

    void ShowOneLetter()
    {
      Singleton<Models.SoundEffects>.Instance.PlayTypeLetter();
      // The first revealed letter unlocks the button, so CrunchPhrase ignores presses until then.
      crunchPhraseButton.MakeInteractable();
      phraseView.ShowOneLetter();
    }

    void AllLettersAutocompleted()
    {
      wereAllLettersAutocompletedBeforePressingCrunch = true;
    }

    void Update()
    {
      if(keyboard.IsOpen())
      {
        // Checked each frame while the keyboard is open: submit is enabled only once no hidden
        // letters remain.
        keyboard.EnableSubmitButton(!phraseView.AreThereHiddenLetters());
      }
    }

    float SecondsPerLetter()
    {
      // Level crunch and time crunch scale speed by their current stage, and any other mode uses
      // the daily challenge speed.
      if(Singleton<GeneralProgress>.Instance.IsLevelCrunch())
      {
        return Singleton<LevelCrunchParameters>.Instance.SecondsPerLetter(Singleton<LevelCrunchProgress>.Instance.CurrentStage);
      }
      if(Singleton<GeneralProgress>.Instance.IsTimeCrunch())
      {
        return Singleton<TimeCrunchParameters>.Instance.SecondsPerLetter(Singleton<TimeCrunchProgress>.Instance.CurrentStage);
      }
      return Singleton<DailyChallengeParameters>.Instance.SecondsPerLetter();
    }

    public void SetStageLabel(string text)
    {
      stage.text = text;
    }

    public void Win()
    {
      StopTimers();
      // Score already applies the saved-score rule and the mode's minimum.
      screen.Won(Score());
    }

    void Lose()
    {
      StopTimers();

      // A continue is offered only once per phrase and only when CanShowMoreLetters allows it;
      // otherwise the loss proceeds at once.
      if(!alreadyShownMoreLettersPopup && CanShowMoreLetters())
      {
        AskToContinue(ShowMoreLetters, ContinueLoseProcess);
      } else {
        ContinueLoseProcess();
      }
    }

    bool CanShowMoreLetters()
    {
      if(Singleton<GeneralProgress>.Instance.IsLevelCrunch())
      {
        LevelCrunchProgress progress = Singleton<LevelCrunchProgress>.Instance;
        // Besides needing more hidden or editable letters than a continue would reveal, the level
        // needs at least 3 stages. With 5 stages, only the first two stage checks apply, so a
        // continue is possible only when the current or next stage is the last. With 7 or more
        // stages, all four checks apply.
        return phraseView.HiddenOrEditableLetterCount() > AdditionalLettersToAppearAfterContinue() &&
          progress.CurrentLevel.StageCount >= 3 && (
            progress.CurrentLevel.IsLastStage(progress.CurrentStage) ||
            (progress.CurrentLevel.StageCount >= 4 && progress.CurrentLevel.IsLastStage(progress.CurrentStage + 1)) ||
            (progress.CurrentLevel.StageCount >= 6 && progress.CurrentLevel.IsLastStage(progress.CurrentStage + 2)) ||
            (progress.CurrentLevel.StageCount >= 7 && progress.CurrentLevel.IsLastStage(progress.CurrentStage + 3))
          );
      } else {
        return false; // You can't continue in Daily Challenge or TC
      }
    }

    void ContinueLoseProcess()
    {
      // The keyboard is hidden with AutocompletePhrase as its callback, which completes the phrase
      // and then leads through PhraseCompleted to Lost.
      StopShowingLetters();
      crunchPhraseButton.GrayOut();
      phraseView.PrepareToType(Singleton<Models.Settings>.Instance.TypeFullPhrasesEnabled);
      keyboard.Hide(AutocompletePhrase);
    }

    void AskToContinue(Action onYes, Action onGiveUp)
    {
      alreadyShownMoreLettersPopup = true;
      // The heart shows once the free continue has been used, matching ShowMoreLetters, which
      // charges a life from then on.
      showMoreLettersPopupViewHeart.SetActive(User.Data.HasUsedFreeShowMoreLetters());
      // The yes button goes to UserWantsToContinue, and the other button hides the popup before
      // running onGiveUp.
      Singleton<Popup>.Instance.Show(Popup.Type.Alert2, null, null, false, null, string.Empty, () => { UserWantsToContinue(onYes, onGiveUp); }, string.Empty, () => {
        Singleton<Popup>.Instance.Hide(onGiveUp);
      }, showMoreLettersPopupView);
    }

    void UserWantsToContinue(Action onYes, Action onGiveUp)
    {
      if(User.Data.Lives() > 0)
      {
        if(!wasScoreSaved)
        {
          // If nothing was scored yet, for example when the reveal timed out before crunch, the
          // current phrase score is taken first, so the saved score reflects the revealed letters.
          if(currentScore == 0)
          {
            UpdateCurrentScore(phraseView.Score());
          }
          savedScore = currentScore;
          wasScoreSaved = true;
        }
        onYes();
      } else {
        // We don't have lives - show the store
        askToContinueCallback = () => { AskToContinue(onYes, onGiveUp); }; // This callback is used if the gameplay is paused
        // When the store closes, the pending callback is cleared and the prompt is shown again, so
        // the player can continue after buying or give up.
        Singleton<Store>.Instance.Show(() => {
          askToContinueCallback = null;
          AskToContinue(onYes, onGiveUp);
        });
      }
    }

    void ShowMoreLetters()
    {
      // The first continue is free, and later ones cost a life.
      if(User.Data.HasUsedFreeShowMoreLetters())
      {
        Singleton<LevelCrunchProgress>.Instance.UseLife(); // Only called if CanShowMoreLetters()
      } else {
        User.Data.UsedFreeShowMoreLetters();
      }
      Singleton<Popup>.Instance.Hide(() => {
        // After the popup hides, a new reveal of 1 to 3 letters starts along with a new time bar
        // run.
        StartFirstTimer(AdditionalLettersToAppearAfterContinue());
      });
    }

    int AdditionalLettersToAppearAfterContinue()
    {
      int phraseLength = phrase.Length;
      // For example, a 10-letter phrase gets 1 extra letter, 15 letters get 2 and 25 letters get
      // 3.
      if(phraseLength <= 10)
      {
        return 1;
      } else if (phraseLength >= 11 && phraseLength <= 20)
      {
        return 2;
      } else {
        return 3;
      }
    }

    void ReplayPhrase()
    {
      // Used after the input timer ran out: typed letters are erased and the time bar and button
      // are reset before the same charge and reveal as ShowMoreLetters.
      phraseView.EraseEditableLetters();
      phraseView.CleanUpEditabeLetters();
      timeBar.Initialize(ShowLettersTimedOut, RedTimeBarStarts, InputPhraseTimedOut, phraseView);
      crunchPhraseButton.Reset();
      keyboard.Hide();
      ShowMoreLetters();
    }

    void AutocompletePhrase()
    {
      phraseView.AutocompletePhrase(PhraseCompleted);
    }

    void ShowLettersTimedOut()
    {
      Lose();
    }

    void PhraseCompleted()
    {
      // A single tick after three seconds calls Lost, so the player sees the full phrase first.
      showCompletePhraseTimer.Initialize(secondsToShowCompletePhrase, screen.Lost, 1, null);
      showCompletePhraseTimer.Run();
    }

    public void CrunchPhrase()
    {
      // Presses are ignored before the first letter is revealed and after GrayOut.
      if(crunchPhraseButton.IsInteractable())
      {
        Singleton<Models.SoundEffects>.Instance.PlayCrunchPhrase();
        // The blanks and autocompleted counts are recorded, and an analytics event is sent with
        // length and blank-count ranges.
        Singleton<GeneralProgress>.Instance.SetLettersLeftBlankWhenUserPressedCrunch(phraseView.LettersLeft(), phraseView.LettersAutocompleted());
        TapjoyUnity.Tapjoy.TrackEvent(null, "crunch-phrase-pressed", TapjoyEventsShared.RangeForAmountOfCharacters(phrase.Length) + " Characters", phraseView.LettersLeft() + " Letters Left Blank");
        StopShowingLetters();
        timeBar.CrunchPhrase();
        phraseView.PrepareToType(Singleton<Models.Settings>.Instance.TypeFullPhrasesEnabled);
        // Without a saved continue score, the score is taken at the moment of crunch. In level
        // crunch with SMS as the share method, a screenshot is taken when that score matches or
        // beats the level's best so far.
        if(!wasScoreSaved)
        {
          int score = phraseView.Score();
          if(Singleton<GeneralProgress>.Instance.IsLevelCrunch() &&
            Singleton<ShareView>.Instance.DefaultMethod() == ShareView.Method.SMS &&
            score >= Singleton<LevelCrunchProgress>.Instance.BestScoreSoFarThisLevel)
          {
            StartCoroutine(Singleton<Screenshot>.Instance.Take(new Rect(0, 0.3578125f, 1, 0.48229167f)));
          }
          UpdateCurrentScore(score);
        }
        // The keyboard opens only after the shake finishes, and ContinueCrunchPhrase then starts
        // the crunch timer.
        crunchPhraseButton.Crunch(() => {
          keyboard.Show(ContinueCrunchPhrase);
        });
      }
    }

    void ContinueCrunchPhrase()
    {
      crunchPhraseButton.GrayOut();
      phraseView.EnableCursor();
      timeBar.StartCrunchTimer();
    }

    void StopShowingLetters()
    {
      phraseView.StopFlashingLetters();
      timeBar.StoppedShowingLetters();
      showLetterTimer.Stop();
    }

    void LetterTyped(char letter)
    {
      Singleton<Models.SoundEffects>.Instance.PlayTypeLetter();

      // The typing sound plays even when the phrase refuses the letter.
      if(phraseView.CanType())
      {
        phraseView.Type(letter);
      }
    }

    public void Backspace()
    {
      Singleton<Models.SoundEffects>.Instance.PlayTypeLetter();

      if(phraseView.CanErase())
      {
        phraseView.Erase();
      }
    }

    public void SubmitFromUI()
    {
      phraseView.DisableCursor();
      if(phraseView.AreLettersTypedCorrectly())
      {
        // Submit checks the letters again and wins, so the lose callback here does not run on this
        // path.
        Submit(LoseAfterSubmit);
      } else {
        bool firstTime = !hasSubmittedAlready;
        if(firstTime) {
          // Extra time is given only on the first wrong submit of the phrase.
          timeBar.GiveMoreTimeToCompleteWrongLetters();
          hasSubmittedAlready = true;
        }
        phraseView.MarkUnderscoresForWrongLetters();
        phraseView.PutCursorOnFirstWrongLetter();
        if(firstTime && !wasScoreSaved)
        {
          UpdateCurrentScore(phraseView.Score());
        }
      }
    }

    void UpdateCurrentScore(int score, bool immediate = false)
    {
      // currentScore is always stored. Stars show level points so far plus this score, only in
      // level crunch and only when no score was saved.
      currentScore = score;
      if(Singleton<GeneralProgress>.Instance.IsLevelCrunch() && !wasScoreSaved)
      {
        starTracker.UpdateWithScore(Singleton<LevelCrunchProgress>.Instance.CrunchPointsEarnedSoFarInThisLevel + currentScore, immediate);
      }
    }

    void Submit(Action onLose)
    {
      phraseView.DisableCursor();
      if(phraseView.AreLettersTypedCorrectly())
      {
        Win();
      } else {
        onLose();
      }
    }

    void LoseAfterSubmit()
    {
      StopTimers();
      crunchPhraseButton.GrayOut();
      keyboard.Hide(AutocompletePhrase);
    }

    public void InputPhraseTimedOut()
    {
      // A continue is offered after the input timeout only if the reveal had finished on its own,
      // no offer was made yet and CanShowMoreLetters allows it; correct letters still win through
      // Submit.
      if(wereAllLettersAutocompletedBeforePressingCrunch && !alreadyShownMoreLettersPopup && CanShowMoreLetters())
      {
        // Ask to complete
        Submit(() => {
          // On a wrong answer the player can accept, which replays with more letters, or decline,
          // which takes the normal loss path.
          AskToContinue(ReplayPhrase, LoseAfterSubmit);
        });
      } else {
        Submit(LoseAfterSubmit);
      }
    }

    void StopTimers()
    {
      timeBar.Stop();
      showLetterTimer.Stop();
      showRemainingLettersTimer.Stop();
      showCompletePhraseTimer.Stop();
    }

    public void EditLetter(SymbolView view)
    {
      if(timeBar.IsInputPhraseTimerRunning() && phraseView.IsEditable(view))
      {
        phraseView.PutCursorOn(view);
      }
    }

    public void ShowInfo()
    {
      if(Singleton<DebugToggles>.Instance.enableInGameInfo)
      {
        string info = string.Empty;
        info += "Phrase: " + phrase.text + "\n";
        info += "Speed: " + showLetterTimer.TickInterval() + "\n";
        info += "Phrase difficulty: " + Singleton<Phrases>.Instance.DifficultyOf(phrase) + "\n";
        if(difficultyIncrease != 0)
        {
          info += "Intended difficulty #: " + intendedDifficultyNumber + "\n";
          info += "Difficulty # increase: " + difficultyIncrease + "\n";
          info += "Final difficulty #: " + finalDifficultyNumber + "\n";
        } else {
          info += "Difficulty #: " + finalDifficultyNumber + "\n";
        }
        info += "Letter count: " + phrase.Length + "\n";
        info += "Letters left blank: " + minBlankLettersLeft;
        PauseGame();
        Singleton<Popup>.Instance.Alert(Popup.Type.Help, null, info, ResumeGame, null, null, true);
      }
    }

    public void CompleteAndSubmit()
    {
      // The phrase is filled before submitting, so the result depends on AreLettersTypedCorrectly
      // after Complete.
      phraseView.Complete();
      StopTimers();
      Submit(LoseAfterSubmit);
    }

    int Score()
    {
      // For example, in level index 1 a saved score of 100 becomes 250, while a score of 400 stays
      // 400.
      int score = wasScoreSaved ? savedScore : currentScore;
      return Math.Max(score, MinScore);
    }

    public PhraseInGameplay GetPhraseInGameplay()
    {
      return phraseView.GetPhraseInGameplay();
    }

    public void SetAutocompleteSpeed(float speed)
    {
      showLetterTimer.SetSpeed(speed);
      // The guess timer takes the same speed along with the letter timer's remaining time, so both
      // stay in step.
      timeBar.SetGuessTimerSpeed(speed, showLetterTimer.TimeLeft());
    }

    void RedTimeBarStarts()
    {
      phraseView.StopFlashingLetters();
    }

    int MinScore { get {
      if(Singleton<GeneralProgress>.Instance.IsLevelCrunch())
      {
        // Level index 1 has a floor of 250 and index 2 has a floor of 330; every other level and
        // mode falls through to 150.
        int level = Singleton<LevelCrunchProgress>.Instance.CurrentLevel.Index;
        if(level == 1) return 250;
        if(level == 2) return 330;
      }
      return 150;
    }}
  }
}
