/*
 * Places flash-letter powerups from level 9 on. The powerup is introduced on stage 1 of level 9,
 * and on later stages it is used after a stage-dependent roll. It goes on a random letter from the
 * middle of the first-iteration autocomplete order.
 */
using UnityEngine;

using System.Linq;
using Core;

namespace Models.Powerups
{
    public class FlashLetterBuilder : PowerupBuilder
    {
        public override bool IsFirstOccurence(int levelNumber, int stageNumber)
        {
            return levelNumber == 9 && stageNumber == 1;
        }

        public override bool WillUse(int levelNumber, int stageNumber)
        {
            if (levelNumber < 9)
                return false;

            // The integer overload yields 0 to 99, so goal works as a percentage: stages 1-2 give
            // 15%, 3-4 give 20%, 5-6 give 25% and 7-8 give 30%. Any other stage keeps goal at 0
            // and never uses the powerup.
            float chanceOfUsing = Random.Range(0, 100);
            int goal = 0;
            switch (stageNumber)
            {
                case 1:
                case 2:
                    goal = 15;
                    break;
                case 3:
                case 4:
                    goal = 20;
                    break;
                case 5:
                case 6:
                    goal = 25;
                    break;
                case 7:
                case 8:
                    goal = 30;
                    break;                
            }
            return chanceOfUsing < goal;
        }

        public override bool PickLetterFrom(PhraseInGameplay phrase)
        {
            var lettersToAutocomplete = phrase.LettersToAutocompleteOnFirstIteration;
            if (lettersToAutocomplete.Count() < 3)
                return false;

            // Dropping the first letter and the last two keeps the powerup off the ends of the
            // sequence. With exactly 3 letters nothing remains and the method returns false; with
            // 5 letters only the second and third remain.
            lettersToAutocomplete.RemoveAt(0);
            lettersToAutocomplete.RemoveAt(lettersToAutocomplete.Count() - 1);
            lettersToAutocomplete.RemoveAt(lettersToAutocomplete.Count() - 1);

            // Letters that already hold another powerup are excluded so this one does not
            // overwrite them.
            lettersToAutocomplete.RemoveAll(l => l.HasPowerup());

            if (lettersToAutocomplete.Count() > 0)
            {
                SetPowerUpTo(lettersToAutocomplete.PickRandom());
                return true;
            }

            return false;
        }

        public override void SetPowerUpTo(PhraseInGameplay.Symbol letter)
        {
            letter.SetPowerup(new FlashLetter(letter));
        }
    }
}
