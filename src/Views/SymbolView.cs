/*
 * Displays one symbol of the phrase and reacts to events from its model. Set subscribes to the
 * model's eleven events and resets every visual part. Cleanup unsubscribes them, so it must run
 * before the view is given another symbol or the old one keeps driving it. Letters start hidden
 * above an underscore. Typing, autocompletion, marking and flashing switch between the character,
 * a mark overlay, the underscore and the cursor. Flashing uses its own timer to toggle the
 * character in a three-step cycle.
 */
using System.Collections;
using Core;
using Models;
using UnityEngine;

namespace Views
{
    public class SymbolView : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Text character = null;
        [SerializeField]
        private UnityEngine.UI.Text markCharacter = null;
        [SerializeField]
        private Cursor cursor;
        [SerializeField]
        private GameObject underscore = null;
        [SerializeField]
        private GameObject underscoreWithStripes = null;
        [SerializeField]
        private Shake characterShake;
        [SerializeField]
        private Shake underscoreShake;
        [SerializeField]
        private Timer flashTimer;
        private PhraseInGameplay.Symbol symbol;
        /// <summary>
        /// Steps 0, 1 and 2 of the flash cycle; only step 0 shows the character.
        /// </summary>
        private int flashState = 0;
        private int flashesSoFar = 0;
        /// <summary>
        /// Set once three flashes have shown, or by StopFlashing, and checked on the next hidden
        /// tick.
        /// </summary>
        private bool stopFlashingNextIteration = false;
        /// <summary>
        /// Fixed at Set; it decides whether this symbol ever shows an underscore.
        /// </summary>
        private bool isUnderscoreActive;

        public void Set(PhraseInGameplay.Symbol symbol)
        {
            this.symbol = symbol;
            this.symbol.onAutocomplete += Autocompleted;
            this.symbol.onType += Typed;
            this.symbol.onErase += Erased;
            this.symbol.onBlink += Blink;
            this.symbol.onStopBlink += StopBlink;
            this.symbol.onMarkCharacter += CharacterMarked;
            this.symbol.onMarkUnderscore += UnderscoreMarked;
            this.symbol.onUnmarkUnderscore += UnderscoreUnmarked;
            this.symbol.onSetUnderscoreStyle += SetUnderscoreStyle;
            this.symbol.onStartFlashing += StartFlashing;
            this.symbol.onStopFlashing += StopFlashing;

            this.gameObject.SetActive(true);
            markCharacter.gameObject.SetActive(false);

            var isSpace = this.symbol.SymbolType == PhraseInGameplay.Symbol.Type.Space;
            var isSpecial = this.symbol.SymbolType == PhraseInGameplay.Symbol.Type.Special;
            // Only spaces and special symbols show their character at once. Letters stay hidden
            // until they are typed, autocompleted or flashed.
            this.character.gameObject.SetActive(isSpace || isSpecial);
            // Letters get an underscore, as do the special characters apostrophe and ampersand.
            // Spaces never do.
            this.isUnderscoreActive = !isSpace && (!isSpecial || this.symbol.character == '\'' || this.symbol.character == '&');
            underscore.SetActive(isUnderscoreActive);
            underscoreWithStripes.SetActive(false);
            // Resets the underscore to solid white.
            UnderscoreUnmarked();

            // Holds the correct character even while it is hidden, so autocompletion and flashing
            // can show it.
            this.character.text = this.symbol.character.ToString();
            cursor.StopBlink();
            stopFlashingNextIteration = false;
        }

        public void Cleanup()
        {
            if (symbol != null)
            {
                symbol.onAutocomplete -= Autocompleted;
                symbol.onType -= Typed;
                symbol.onErase -= Erased;
                symbol.onBlink -= Blink;
                symbol.onStopBlink -= StopBlink;
                symbol.onMarkCharacter -= CharacterMarked;
                symbol.onMarkUnderscore -= UnderscoreMarked;
                symbol.onUnmarkUnderscore -= UnderscoreUnmarked;
                symbol.onSetUnderscoreStyle -= SetUnderscoreStyle;
                symbol.onStartFlashing -= StartFlashing;
                symbol.onStopFlashing -= StopFlashing;
                symbol = null;
            }

            // Runs even when no symbol was set, so shaking and flashing end either way.
            characterShake.Stop();
            StopFlashingNow();
        }

        private void Autocompleted()
        {
            this.character.gameObject.SetActive(true);
            this.character.text = symbol.character.ToString();
            this.GetComponent<Animation>().Play("Letter appears");
        }

        private void Typed()
        {
            this.character.gameObject.SetActive(true);
            // Shows what the player typed, which may differ from the correct character.
            this.character.text = symbol.typedCharacter.ToString();
            this.GetComponent<Animation>().Play("Letter typed");
        }

        private void Erased ()
        {
            character.gameObject.SetActive(false);
            // Puts the correct character back into the hidden text so later reveals show it rather
            // than the typed one.
            this.character.text = symbol.character.ToString();
        }

        private void Blink ()
        {
            cursor.gameObject.SetActive(true);
            cursor.Blink();
        }

        private void StopBlink()
        {
            cursor.StopBlink();
            cursor.gameObject.SetActive(false);
        }
        
        private void CharacterMarked (Color32 color)
        {
            character.gameObject.SetActive(false);
            markCharacter.gameObject.SetActive(true);
            // The overlay copies the current text, starts white, and takes the requested colour
            // one frame later in MarkCharacter.
            markCharacter.text = character.text;
            markCharacter.color = Color.white;
            StartCoroutine(MarkCharacter(color));
        }


        private IEnumerator MarkCharacter(Color32 color)
        {
            yield return null;
            markCharacter.color = color;
        }

        private void UnderscoreMarked (Color32 color)
        {
            SetUnderscoreColor(color);
        }

        private void UnderscoreUnmarked ()
        {
            SetUnderscoreColor(Color.white);
        }

        private void SetUnderscoreColor(Color32 color)
        {
            // Any colour change also forces the solid style, so a striped underscore turns solid
            // when marked or unmarked.
            SetUnderscoreStyle(PhraseInGameplay.Symbol.UnderscoreStyle.Solid);
            underscore.GetComponent<UnityEngine.UI.Image>().color = color;
        }

        public PhraseInGameplay.Symbol Model
        {
            get
            {
                return symbol;
            }
        }

        private void SetUnderscoreStyle(PhraseInGameplay.Symbol.UnderscoreStyle style)
        {
            // Symbols without an underscore ignore style changes, so their underscores stay off.
            if (isUnderscoreActive)
            {
                underscore.SetActive(style == PhraseInGameplay.Symbol.UnderscoreStyle.Solid);
                underscoreWithStripes.SetActive(style == PhraseInGameplay.Symbol.UnderscoreStyle.Striped);
            }
        }

        private void StartFlashing()
        {
            // Ticks every 0.25 s with a repeat count of int.MaxValue. Stopping is left to
            // ToggleLetter and StopFlashingNow.
            flashTimer.Initialize(0.25f, null, int.MaxValue, ToggleLetter);
            flashTimer.Run();
            SetUnderscoreStyle(PhraseInGameplay.Symbol.UnderscoreStyle.Solid);
            flashState = 0;
            flashesSoFar = 0;
            stopFlashingNextIteration = false;
            // The first toggle runs at once, so the letter shows without waiting for a tick.
            ToggleLetter();
        }

        /// <summary>
        /// Worked trace from state 0. Calls 1, 4 and 7 show the letter, and the others hide it.
        /// Call 7 makes flashesSoFar 3 and sets the stop flag. Call 8 hides the letter and, with
        /// the flag set, stops the timer. The result is three flashes that end hidden.
        /// </summary>
        private void ToggleLetter()
        {
            var activate = flashState == 0;
            character.gameObject.SetActive(activate);
            if (stopFlashingNextIteration && !character.gameObject.activeSelf)
            {
                StopFlashingNow();
            } 
            else
            {
                if (activate)
                {
                    ++flashesSoFar;
                    if (flashesSoFar >= 3) // Number of flashes.
                    {
                        stopFlashingNextIteration = true;
                    }
                }
                flashState = (flashState + 1) % 3;
            }
        }

        private void StopFlashing()
        {
            if (flashTimer.IsRunning())
            {
                // Stopping is deferred to the next tick that leaves the character hidden, so an
                // ongoing flash finishes its visible step.
                stopFlashingNextIteration = true;
            }
        }

        private void StopFlashingNow()
        {
            // The character is hidden only when flashing was actually running, so other states are
            // left alone.
            if (flashTimer.IsRunning())
            {
                flashTimer.Stop();
                character.gameObject.SetActive(false);
            }
            stopFlashingNextIteration = false;
        }
    }
}
