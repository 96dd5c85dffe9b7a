/*
 * Base powerup attached to one phrase letter: it stores the letter and a color, tints the letter's
 * underscore when initialized, and does nothing on autocompletion unless a subclass overrides it.
 */
using UnityEngine;

namespace Models.Powerups
{
    public class Powerup
    {
        protected PhraseInGameplay.Symbol letter;
        Color32 color;

        public Powerup(PhraseInGameplay.Symbol letter, Color32 color)
        {
            this.letter = letter;
            this.color = color;
        }

        public Color32 GetColor()
        {
            return color;
        }

        public virtual void Initialize()
        {
            letter.SetUnderscoreColor(color);
        }

        public virtual void LetterAutocompleted()
        {

        }
    }
}
