/*
 * Chooses powerups for a phrase in time mode, enabling each one only after the user has seen the
 * level-introduction popup for its number. The score multiplier is always attempted once it is
 * unlocked. The two timer powerups and the flash letter each get a 1 in 4 roll, and the slow-down
 * timer is tried only when the speed-up one placed nothing.
 */
using UnityEngine;

namespace Models.Powerups
{
    public class PowerupSelectorTimeCrunch : MonoBehaviour
    {
        [SerializeField]
        private PowerupBuilder scoreMultiplierBuilder;
        [SerializeField]
        private PowerupBuilder fastenTimerBuilder;
        [SerializeField]
        private PowerupBuilder slowDownTimerBuilder;
        [SerializeField]
        private PowerupBuilder flashLetterBuilder;

        public void SelectFor(PhraseInGameplay phrase)
        {
            var userData = User.Data;

            if (userData.WasLevelIntroductionPopupShown(3))
            {
                scoreMultiplierBuilder.PickLetterFrom(phrase);
            }

            bool wasTimerPowerupPicked = false;

            // The integer overload returns 0 to 3, so the comparison with 0 passes one time in
            // four.
            if (userData.WasLevelIntroductionPopupShown(5) && Random.Range(0, 4) == 0)
            {
                wasTimerPowerupPicked = fastenTimerBuilder.PickLetterFrom(phrase);
            }

            if (wasTimerPowerupPicked == false && userData.WasLevelIntroductionPopupShown(7) && Random.Range(0, 4) == 0)
            {
                slowDownTimerBuilder.PickLetterFrom(phrase);
            }

            if (userData.WasLevelIntroductionPopupShown(9) && Random.Range(0, 4) == 0)
            {
                flashLetterBuilder.PickLetterFrom(phrase);
            }
        }
    }
}
