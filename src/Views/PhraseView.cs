/*
 * Holds one PhraseInGameplay for a round. Initialize builds the model from the phrase text and
 * lays it out, and it must run first because phrase stays null until then. Most methods forward
 * straight to the model, whose symbol events drive the symbol views. A single timer is reused to
 * wait briefly and then reveal the remaining letters one by one. Pause and Resume reach that timer
 * and the active timers beneath this object.
 */
using Core;
using Models;
using UnityEngine;

namespace Views
{
    public class PhraseView : MonoBehaviour
    {
        [SerializeField]
        private LinesView linesView = null;
        [SerializeField]
        private Timer timer;
        private PhraseInGameplay phrase;

        private readonly static float secondsBeforeShowingRemainingLetters = 0.3f;
        private readonly static float secondsBetweenLettersOnCompletePhrase = 0.1f;

        public void Initialize(Phrases.Phrase phraseDefinition, int minBlankLettersLeft)
        {
            // minBlankLettersLeft is passed to the model when it is built.
            phrase = PhraseInGameplay.From(phraseDefinition.text, minBlankLettersLeft);
            linesView.Set(phrase);
        }

        public void Cleanup()
        {
            linesView.Cleanup();
        }

        public void ShowOneLetter()
        {
            phrase.ShowALetter();
        }
        
        public int NumberOfLetters()
        {
            return phrase.NumberOfLetters();
        }

        public int LettersLeft()
        {
            return phrase.NumberOfHiddenLetters();
        }

        public int HiddenOrEditableLetterCount()
        {
            return phrase.HiddenOrEditableLetterCount();
        }

        public int LettersAutocompleted()
        {
            return phrase.NumberOfAutocompletedLetters();
        }

        public int MinBlankLettersLeft()
        {
            return phrase.MinLettersHidden();
        }

        public void PrepareToType(bool typeFullPhrases)
        {
            // Autocompleted letters are marked with one of two colours depending on the mode,
            // before the model prepares for typing.
            phrase.MarkAutocompletedLetters(typeFullPhrases ? new Color32(24, 90, 161, 255) : new Color32(204, 224, 246, 255));
            phrase.PrepareToType(typeFullPhrases);
        }

        public void EnableCursor()
        {
            phrase.ShowCursor();
        }

        public void DisableCursor()
        {
            phrase.HideCursor();
        }

        public bool AreThereHiddenLetters()
        {
            return phrase.NumberOfHiddenLetters() > 0;
        }

        public bool CanType()
        {
            return phrase.CanType();
        }

        public void Type(char letter)
        {
            phrase.Type(letter);
        }

        public bool CanErase()
        {
            return phrase.CanErase();
        }

        public void Erase()
        {
            phrase.Erase();
        }

        public void Submitted()
        {
            // Submitting changes nothing but cursor visibility; checking is done separately
            // through AreLettersTypedCorrectly.
            phrase.HideCursor();
        }

        /// <summary>
        /// Runs once per reveal tick: a typing sound, then the model shows its first hidden letter.
        /// </summary>
        private void AutocompleteFirstHiddenLetter()
        {
            Singleton<SoundEffects>.Instance.PlayTypeLetter();
            phrase.AutocompleteFirstHiddenLetter();
        }

        public bool AreLettersTypedCorrectly()
        {
            return phrase.AreLettersTypedCorrectly();
        }

        public void MarkUnderscoresForWrongLetters()
        {
            phrase.MarkUnderscoresForWrongLetters(new Color32(255, 0, 102, 255));
        }

        public void PutCursorOnFirstWrongLetter()
        {
            // Moves the cursor to whatever the model reports as its first editable letter.
            phrase.Select(phrase.FirstEditableLetter());
        }

        public void UnmarkAllUnderscores()
        {
            phrase.UnmarkAllUnderscores();
        }

        public bool Completed()
        {
            // Unlike AreThereHiddenLetters, this answers whether the phrase is fully shown.
            return phrase.NumberOfHiddenLetters() == 0;
        }

        public void AutocompletePhrase(System.Action callback)
        {
            // Stage one: the timer waits 0.3 s and its completion action starts the
            // letter-by-letter reveal. The caller's callback is passed through to the second
            // stage.
            timer.Initialize(secondsBeforeShowingRemainingLetters, () => StartAutocompletion(callback), 1, null);
            timer.Run();
        }

        private void StartAutocompletion(System.Action callback)
        {
            // Typed letters are cleared before the hidden count is read for the timer, so the
            // count reflects the erased state.
            EraseEditableLetters();
            // The timer is re-initialised with a per-tick action that reveals one letter and a
            // count equal to the letters still hidden. The caller's callback is given as its
            // completion action.
            timer.Initialize(secondsBetweenLettersOnCompletePhrase, callback, phrase.NumberOfHiddenLetters(), AutocompleteFirstHiddenLetter);
            timer.Run();
        }

        public void EraseEditableLetters()
        {
            // Underscore marks for wrong letters are cleared before the typed letters are removed.
            phrase.UnmarkAllUnderscores();
            phrase.EraseEditableLetters();
        }

        public void CleanUpEditabeLetters()
        {
            phrase.CleanUpEditabeLetters();
        }

        public void Pause()
        {
            timer.Pause();
            // Only Timer components that are active in the hierarchy are paused, such as those
            // used for blinking and flashing below this object.
            var blinkTimers = gameObject.GetComponentsInChildren<Timer>();
            foreach (var blinkTimer in blinkTimers)
            {
                if (blinkTimer.gameObject.activeInHierarchy)
                {
                    blinkTimer.Pause();
                }
            }
        }

        public void Resume()
        {
            timer.Resume();
            var blinkTimers = gameObject.GetComponentsInChildren<Timer>();
            foreach (var blinkTimer in blinkTimers)
            {
                if (blinkTimer.gameObject.activeInHierarchy)
                {
                    blinkTimer.Resume();
                }
            }
        }

        public int Score()
        {
            return phrase.Score();
        }

        public bool IsEditable(SymbolView symbolView)
        {
            // Maps a clicked view to its model symbol; the model decides editability.
            return phrase.IsEditable(symbolView.Model);
        }

        public void PutCursorOn(SymbolView symbolView)
        {
            phrase.Select(symbolView.Model);
        }

        public void Complete()
        {
            phrase.Complete();
        }

        public PhraseInGameplay GetPhraseInGameplay()
        {
            return phrase;
        }

        public int NumberOfLettersToShowOnFirstIteration()
        {
            return phrase.NumberOfLettersToShowOnFirstIteration();
        }

        public void StopFlashingLetters()
        {
            phrase.StopFlashingLetters();
        }
    }
}
