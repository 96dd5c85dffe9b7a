/*
 * Chooses powerups for a phrase in level mode from four builders set in the inspector. A builder
 * whose first occurrence falls on this level and stage is placed first, using its introduction
 * placement. Every other builder rolls WillUse once, and those that pass place their powerup in
 * list order. At most one of the two timer powerups ends up in a phrase.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Models.Powerups
{
    public class PowerupSelectorLevelCrunch : MonoBehaviour
    {
        [SerializeField]
        private PowerupBuilder scoreMultiplierBuilder;
        [SerializeField]
        private PowerupBuilder fastenTimerBuilder;
        [SerializeField]
        private PowerupBuilder slowDownTimerBuilder;
        [SerializeField]
        private PowerupBuilder flashLetterBuilder;

        /// <summary>
        /// Reset at the start of each SelectFor and set once either timer builder actually places a
        /// powerup; after that the other timer builder is skipped.
        /// </summary>
        private bool wasTimerPowerupPicked;

        public void SelectFor(PhraseInGameplay phrase, int levelNumber, int stageNumber)
        {
            var builders = new List<PowerupBuilder>();
            // This order decides precedence: the speed-up timer is tried before the slow-down
            // timer. If both pass their rolls and the first one places a letter, the second is
            // skipped.
            builders.Add(scoreMultiplierBuilder);
            builders.Add(fastenTimerBuilder);
            builders.Add(slowDownTimerBuilder);
            builders.Add(flashLetterBuilder);

            wasTimerPowerupPicked = false;

            if (builders.Any(b => b.IsFirstOccurence(levelNumber, stageNumber)))
            {
                // Only the first matching builder in list order is introduced. Use removes it from
                // the list, so it does not also roll WillUse below.
                var b = builders.First(c => c.IsFirstOccurence(levelNumber, stageNumber));                
                Use(b, builders, phrase, true);
            }

            builders = builders.FindAll(b => b.WillUse(levelNumber, stageNumber));
        
            while (builders.Count() > 0)
            {
                // Use removes the builder every time, whether or not it placed anything, so the
                // loop ends after one pass over the remaining builders.
                Use(builders.First(), builders, phrase, false);                
            }
        }

        void Use(PowerupBuilder builder, List<PowerupBuilder> builders, PhraseInGameplay phrase, bool isFirstOccurence)
        {
            var wasPowerupPicked = false;
            if (IsTimerPowerup(builder) == false || wasTimerPowerupPicked == false)
            {
                if (isFirstOccurence)
                    wasPowerupPicked = builder.PickLetterForFirstOccurenceFrom(phrase);
                else
                    wasPowerupPicked = builder.PickLetterFrom(phrase);
            }

            // Only a successful placement blocks the other timer; a timer builder that found no
            // letter leaves the other free to try.
            if (IsTimerPowerup(builder) && wasPowerupPicked)
            {                
                wasTimerPowerupPicked = true;
            }

            builders.Remove(builder);
        }

        bool IsTimerPowerup(PowerupBuilder builder)
        {
            return builder == slowDownTimerBuilder || builder == fastenTimerBuilder;
        }
    }
}
