/*
 * Decides when a timer-speed powerup appears and attaches it to a letter the game reveals in the
 * first round. IsFirstOccurence and WillUse depend only on level and stage, and PickLetterFrom
 * chooses from the phrase's first-round reveal list.
 */
using UnityEngine;
using Views;
using Core;
using System.Collections.Generic;
using System.Linq;

namespace Models.Powerups
{
    public class FastenTimerBuilder : PowerupBuilder
    {
        [SerializeField]
        GameplayView actuator;
        
        public override bool IsFirstOccurence(int levelNumber, int stageNumber)
        {
            return levelNumber == 5 && stageNumber == 1;
        }

        /// <summary>
        /// Never before level 5 or on level 7 stage 1; otherwise the chance rises with the stage,
        /// so stage 4 passes when the roll of 0 to 99 is below 20. Stages outside 1 to 8 keep 0 and
        /// never pass.
        /// </summary>
        public override bool WillUse(int levelNumber, int stageNumber)
        {
            if (levelNumber < 5 || (levelNumber == 7 && stageNumber == 1))
                return false;

            int chance = Random.Range(0, 100);
            int percentage = 0;

            switch (stageNumber)
            {
                case 1:
                case 2:
					percentage = 15;
                    break;
                case 3:
                case 4:
                    percentage = 20;
                    break;
                case 5:
                case 6:
                    percentage = 25;
                    break;
                case 7:
                case 8:
			        percentage = 30;
			        break;
		    }

            return chance < percentage;
        }

        public override bool PickLetterFrom(PhraseInGameplay phrase)
        {
            List<PhraseInGameplay.Symbol> candidates = phrase.LettersToAutocompleteOnFirstIteration;
            // At least three are needed because three entries are removed next; with exactly
            // three, nothing is left to pick.
            if (candidates.Count() < 3)
            {
                return false;
            }
            // Drops the first and the last two first-round letters, then any letter that already
            // has a powerup.
            candidates.RemoveAt(0);
            candidates.RemoveAt(candidates.Count() - 1);
            candidates.RemoveAt(candidates.Count() - 1);

            candidates.RemoveAll(l => l.HasPowerup());
            if (candidates.Count() > 0)
            {
                SetPowerUpTo(Util.PickRandom(candidates));
                return true;
            }
            return false;
        }

        public override void SetPowerUpTo(PhraseInGameplay.Symbol letter)
        {
            // The powerup gets the letter, the GameplayView, 1.5f and a color.
            letter.SetPowerup(new SetTimerSpeed(letter, actuator, 1.5f, new Color32(16, 16, 16, 255)));
        }
    }
}
