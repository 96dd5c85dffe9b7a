/*
 * Powerup that stripes a letter's underscore and, once the letter is revealed, hides it again and
 * makes it flash.
 */
using Core;
using UnityEngine;

namespace Models.Powerups
{
    public class FlashLetter : Powerup
    {
        public FlashLetter(PhraseInGameplay.Symbol letter) : base(letter, Color.black)
        {
        }

        public override void Initialize()
        {
            letter.SetUnderscoreStyle(PhraseInGameplay.Symbol.UnderscoreStyle.Striped);
        }

        public override void LetterAutocompleted()
        {
            // Runs from Symbol.Autocomplete after the state became Autocompleted; Hide resets it
            // to Hidden.
            letter.SetUnderscoreStyle(PhraseInGameplay.Symbol.UnderscoreStyle.Solid);
            letter.Hide();
            letter.StartFlashing();
        }
    }
}
