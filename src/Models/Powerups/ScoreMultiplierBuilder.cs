/*
 * Places ×2 and ×3 score multipliers on phrases of at least 7 letters, from level 3 on. It builds
 * a weighted pool of candidates from the autocomplete order and the remaining letters. It then
 * picks one autocomplete letter plus up to four more, depending on phrase length, and keeps each
 * pick apart from its autocomplete neighbours. Finally it gives each pick a factor and a color.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Core;

namespace Models.Powerups
{
    public class ScoreMultiplierBuilder : PowerupBuilder
    {
        public override bool WillUse(int levelNumber, int stageNumber)
        {
            return levelNumber >= 3;
        }

        public override bool PickLetterFrom(PhraseInGameplay phrase)
        {
            if (phrase.NumberOfLetters() < 7)
                return false;

            var result = new List<PhraseInGameplay.Symbol>();
            var pickable = phrase.AllLetters.ToList();

            var count = phrase.NumberOfLetters();
            // Phrases under 12 letters skip the first 3 autocomplete letters, 12 to 14 letters
            // skip 4, and 15 or more skip 5; the skipped letters are never candidates.
            var spotsOfAutoCompleteLetters = count < 12 ? 3 : (count >= 15 ? 5 : 4);
            var lettersToAutocomplete = phrase.LettersToAutocompleteOnFirstIteration;
            var autocompleteSpots = lettersToAutocomplete.Skip(spotsOfAutoCompleteLetters);
            // After the skip, the next two letters form spots3, the last two form spots1, and
            // everything between forms spots2. For 10 autocomplete letters with a skip of 3,
            // spots3 holds positions 3-4, spots2 holds 5-7 and spots1 holds 8-9.
            var spots3 = autocompleteSpots.Take(2);
            autocompleteSpots = autocompleteSpots.Skip(2);
            var spots2 = autocompleteSpots.Take(Mathf.Max(autocompleteSpots.Count() - 2, 0));
            autocompleteSpots = autocompleteSpots.Skip(Mathf.Max(autocompleteSpots.Count() - 2, 0));
            var spots1 = autocompleteSpots;
            // Letters that are not in the autocomplete order.
            var rest = pickable.Except(lettersToAutocomplete);
            var powerupPlaces = Enumerable.Take(new List<PhraseInGameplay.Symbol>(), 0);

            // Repeating each group weights the later random draw: each spots3 letter appears
            // twice, each spots2 letter three times, each spots1 letter four times and each other
            // letter three times.
            for (int i = 0; i < 2; i++)
                powerupPlaces = powerupPlaces.Concat(spots3);
            for (int i = 0; i < 3; i++)
                powerupPlaces = powerupPlaces.Concat(spots2);
            for (int i = 0; i < 4; i++)
                powerupPlaces = powerupPlaces.Concat(spots1);            
            for (int i = 0; i < 3; i++)
                powerupPlaces = powerupPlaces.Concat(rest);

            // The queries stay lazy, so this filter is evaluated again by Count, ToList and Any
            // below.
            powerupPlaces = powerupPlaces.Where(p => p.HasPowerup() == false);
           
            if (powerupPlaces.Count() == 0)
                return false;

            var places = powerupPlaces.ToList();
            // Duplicates survive the shuffle, so taking the first element is a weighted random
            // choice.
            places = places.Shuffle();

            // phase 0: autocomplete letter
            if (powerupPlaces.Any(letter => lettersToAutocomplete.Contains(letter)))
                AddLetterAndRemoveNeighbors(places.First(letter => lettersToAutocomplete.Contains(letter)), result, places, lettersToAutocomplete);
            else
                return false;

            // Extra picks beyond the first: one each at 11, 16, 21 and 30 letters. An 18-letter
            // phrase gets 2 more, and at most 5 letters are picked in total.
            int amount = 0;
            if (count >= 11)
                amount++;
            if (count >= 16)
                amount++;
            if (count >= 21)
                amount++;
            if (count >= 30)
                amount++;

            // Each pick removes itself and its neighbours from places, so the loop may stop early
            // when places runs out.
            for (int i = 0; i < amount && places.Count() > 0; i++)
                AddLetterAndRemoveNeighbors(places.First(), result, places, lettersToAutocomplete);

            if (result.Count() == 0)
                return false;

            result = Util.Shuffle(result);

            var x2 = 0;           
            var x3 = 0;
            foreach (var letter in result)
            {
                // True two times in three.
                var x2_chance = Random.Range(0, 3) >= 1;

                if (x2_chance == true)
                {                    
                    // A ×2 is placed while fewer than three exist, or once three ×3 exist;
                    // otherwise the letter falls through to ×3. With five picks, at most three
                    // become ×2.
                    if (x2 < 3 || x3 >= 3)
                    {
                        letter.SetPowerup(new ScoreMultiplier(letter, new Color32(192, 192, 192, byte.MaxValue), 2));                        
                        x2++;
                        continue;
                    }
                }
                
                letter.SetPowerup(new ScoreMultiplier(letter, new Color32(255, 215, 000, byte.MaxValue),3));
                x3++;
            }           

            return true;
        }

        void AddLetterAndRemoveNeighbors(PhraseInGameplay.Symbol letter, List<PhraseInGameplay.Symbol> result, List<PhraseInGameplay.Symbol> pickable, List<PhraseInGameplay.Symbol> lettersToAutocomplete)
        {
            PhraseInGameplay.Symbol left = null;
            PhraseInGameplay.Symbol right = null;

            // Neighbours come only from the autocomplete order; a letter from the rest removes
            // only its own copies.
            if (lettersToAutocomplete.Contains(letter))
            {
                var index = lettersToAutocomplete.IndexOf(letter);
                if (index > 0)
                    left = lettersToAutocomplete[index - 1];
                if (index < lettersToAutocomplete.Count() - 1)
                    right = lettersToAutocomplete[index + 1];
            }

            if (left != null)
                while (pickable.Contains(left))
                    pickable.Remove(left);

            if (right != null)
                while (pickable.Contains(right))
                    pickable.Remove(right);

            while (pickable.Contains(letter))
                pickable.Remove(letter);

            result.Add(letter);
        }
    }
}
