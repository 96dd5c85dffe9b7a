/*
 * Places the slow-down timer powerup from level 7 on. It is introduced on stage 1 of level 7, and
 * on later stages it is used after a roll whose odds fall as stages rise. It goes on a random
 * middle letter of the first-iteration autocomplete order.
 */
using UnityEngine;
using System.Linq;
using Views;
using Core;

namespace Models.Powerups
{
    public class SlowDownTimerBuilder : PowerupBuilder
    {        
        [SerializeField]
        GameplayView actuator;

        public override bool IsFirstOccurence(int levelNumber, int stageNumber)
        {
            return levelNumber == 7 && stageNumber == 1;
        }

        public override bool WillUse(int levelNumber, int stageNumber)
        {
            if (levelNumber < 7)
                return false;

            // With 0 to 99 from the integer overload, stages 1-2 use it 30% of the time, 3-4 25%,
            // 5-6 20% and 7-8 15%; other stages never use it.
            float chanceOfUsing = Random.Range(0, 100);
            int goal = 0;
            switch (stageNumber)
            {
                case 1:
                case 2:
                    goal = 30;
                    break;
                case 3:
                case 4:
                    goal = 25;
                    break;
                case 5:
                case 6:
                    goal = 20;
                    break;
                case 7:
                case 8:
                    goal = 15;
                    break;
            }
            return chanceOfUsing < goal;
        }

        public override bool PickLetterFrom(PhraseInGameplay phrase)
        {
            var lettersToAutocomplete = phrase.LettersToAutocompleteOnFirstIteration;
            if (lettersToAutocomplete.Count() < 3)
                return false;

            // Drops the first letter and the last two, so a 3-letter sequence leaves nothing and
            // the method returns false.
            lettersToAutocomplete.RemoveAt(0);

            lettersToAutocomplete.RemoveAt(lettersToAutocomplete.Count() - 1);
            lettersToAutocomplete.RemoveAt(lettersToAutocomplete.Count() - 1);

            // Skips letters that already carry a powerup.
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
            // The letter gets a SetTimerSpeed tied to the view set in the inspector, and it passes
            // 0.75 to that view when the letter is autocompleted.
            letter.SetPowerup(new SetTimerSpeed(letter, actuator, 0.75f, new Color32(255, 105, 180, 255)));
        }
    }
}
