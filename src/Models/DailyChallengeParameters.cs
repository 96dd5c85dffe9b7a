/*
 * Chooses the phrase category and difficulty window for a daily challenge stage, and exposes
 * timing and blank-letter settings. Each weekday maps to a fixed category. On Sunday it draws a
 * random category from Phrases that has not been drawn since the last ClearUsedCategories, so
 * repeated Sunday stages vary. The stage number sets a minimum and maximum phrase difficulty, and
 * blank-letter counts are delegated to Difficulties.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Models
{
    public class DailyChallengeParameters : Core.Singleton<DailyChallengeParameters>
    {
        const float secondsPerLetter = 0.95f;
        const string fallbackCategory = "Movies";
        /// <summary>
        /// Categories already drawn on Sunday. The list is created in Start, so PickRandomPhrase on
        /// a Sunday and ClearUsedCategories need Start to have run first.
        /// </summary>
        List<string> usedCategories;

        public void Start()
        {
            usedCategories = new List<string>();
        }

        public Phrases.Phrase PickRandomPhrase(int stage)
        {            
            var dayOfWeek = DateTime.Now.DayOfWeek;
            // The day is read fresh from the local clock on each call.
            var category = dayOfWeek == DayOfWeek.Sunday ? PickRandomCategory() : CategoryFor(dayOfWeek);
            // Stages 1 and 2 ask for difficulty 3 to 8, stage 3 for 4 to 9, and stage 4 and above
            // for 5 to 10; only phrases whose category matches are eligible.
            return Phrases.Instance.PickRandomPhrase(MinimumPhraseDifficultyForStage(stage), MaximumPhraseDifficultyForStage(stage)
                , null, p => p.catSubPair.category == category);
        }

        public void ClearUsedCategories()
        {
            usedCategories.Clear();
        }

        string CategoryFor(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return fallbackCategory;
                case DayOfWeek.Tuesday:
                    return "Geography";
                case DayOfWeek.Wednesday:
                    return "Phrase";
                case DayOfWeek.Thursday:
                    return "TV";
                case DayOfWeek.Friday:
                    return "Food & Drink";
                case DayOfWeek.Saturday:
                    return "Music";
                default:
                    return fallbackCategory;
            }
        }

        string PickRandomCategory()
        {
            var categories = Phrases.Instance.Categories.Except(usedCategories);
            var catArray = categories.ToArray();
            // Once every category has been used, the fallback is returned and nothing is recorded,
            // so it can repeat until the list is cleared.
            if (catArray.Length == 0) return fallbackCategory;

            // The integer overload excludes the upper bound, so index is always a valid array
            // position.
            int index = UnityEngine.Random.Range(0, catArray.Length);
            var category = catArray[index];
            usedCategories.Add(category);
            return category;
        }

        int MinimumPhraseDifficultyForStage(int stage)
        {
            if (stage <= 2) return 3;
            if (stage == 3) return 4;
            return 5;
        }

        int MaximumPhraseDifficultyForStage(int stage)
        {
            if (stage <= 2) return 8;
            if (stage == 3) return 9;
            return 10;
        }

        public float SecondsPerLetter()
        {
            return secondsPerLetter;
        }

        public int LettersLeftBlank(int lettersInPhrase, int difficultyForAmountOfLettersBlank)
        {
            // The argument order flips here: Difficulties takes the difficulty first, then the
            // phrase length.
            return Difficulties.Instance.LettersLeftBlankFor(difficultyForAmountOfLettersBlank, lettersInPhrase);
        }
    }
}
