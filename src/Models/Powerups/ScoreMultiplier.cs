/*
 * Powerup that multiplies a letter's score by a fixed factor when initialized, after the base
 * class has colored the letter's underscore.
 */
using UnityEngine;

namespace Models.Powerups
{
    public class ScoreMultiplier : Powerup
    {
        int factor;

        public ScoreMultiplier(PhraseInGameplay.Symbol letter, Color32 color, int factor) 
            : base(letter, color)
        {
            this.factor = factor;
        }

        public override void Initialize()
        {
            base.Initialize();
            letter.MultiplyScoreBy(factor);
        }

        public override void LetterAutocompleted()
        {
            //called to update label
            letter.MultiplyScoreBy(1);
        }
    }
}
