/*
 * Base for components that decide whether and where a powerup goes in a phrase. By default they
 * never introduce a powerup, never choose to use one and place nothing through PickLetterFrom. The
 * one shared behaviour is the first-occurrence placement, which subclasses inherit.
 */
using UnityEngine;
using System.Linq;

namespace Models.Powerups
{
    public abstract class PowerupBuilder : MonoBehaviour
    {
        public virtual bool IsFirstOccurence(int levelNumber, int stageNumber)
        {
            return false;
        }

        public virtual bool WillUse(int levelNumber, int stageNumber)
        {
            return false; 
        }

        public virtual bool PickLetterFrom(PhraseInGameplay phrase)
        {
            return false;
        }

        public virtual bool PickLetterForFirstOccurenceFrom(PhraseInGameplay phrase)
        {
            // Takes up to the first three letters of the autocomplete order and marks the last of
            // them, which is normally the third letter. The default SetPowerUpTo does nothing, so
            // only subclasses that override it actually place anything.
            var firstLettersInPhrase = phrase.LettersToAutocompleteOnFirstIteration.Take(3);

            if (firstLettersInPhrase.Count() > 0)
            {
                SetPowerUpTo(firstLettersInPhrase.Last());
                return true;
            }

            return false;
        }

        public virtual void SetPowerUpTo(PhraseInGameplay.Symbol letter)
        {

        }
    }
}
