/*
 * Powerup that, when its letter is autocompleted, passes a stored speed to the gameplay view's
 * autocomplete timer; on initialization it only colors the underscore through the base class.
 */
using UnityEngine;
using Views;

namespace Models.Powerups
{
    public class SetTimerSpeed : Powerup
    {
        GameplayView actuator;
        float speed;

        public SetTimerSpeed(PhraseInGameplay.Symbol letter, GameplayView actuator, float speed, Color32 color) : base(letter, color)
        {
            this.actuator = actuator;
            this.speed = speed;
        }

        public override void LetterAutocompleted()
        {
            actuator.SetAutocompleteSpeed(speed);
        }
    }
}
