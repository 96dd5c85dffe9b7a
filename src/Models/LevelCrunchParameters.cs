/*
 * Holds per-level settings for the level-based mode, read from a tab-separated table, and uses
 * them to choose phrases and blank-letter counts. LoadFrom fills a dictionary keyed by level.
 * PickRandomPhrase, StagesForLevel, DifficultyNumberFor and PointsForStars all read that
 * dictionary, so LoadFrom or LoadDefaults must run before any of them. Phrase choice tries three
 * sources in turn: a phrase stored in user data, then the Phrases singleton's first-phrases list
 * from a stored index, and finally a random pick within the level's difficulty window.
 */
using Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Models
{
    public class LevelCrunchParameters : Singleton<LevelCrunchParameters>
    {
        private const int maxDifficultyNumber = 12;

        /// <summary>
        /// One table row: the phrase difficulty range, the stage count, one difficulty number per
        /// stage indexed by stage minus one, and the star point thresholds.
        /// </summary>
        private class LevelParameters
        {
            public int phraseDifficultyMin;
            public int phraseDifficultyMax;
            public int stagesPerLevel;
            public List<int> difficultyNumbers;
            public List<int> pointsForStars;
        }

        private Dictionary<int, LevelParameters> parameters;

        private UserData userData;

        public LevelCrunchParameters() { }

        /// <summary>
        /// userData must be set here before PickRandomPhrase or SetNextPhrase is called.
        /// </summary>
        public void Awake()
        {
            this.userData = User.Data;
        }

        public void LoadDefaults()
        {
            CSV csv = CSV.FromFile("LevelCrunchParameters", 6, 1, '\t');
            LoadFrom(csv);
        }

        /// <summary>
        /// Stops at the first row whose first cell is empty, so anything below a blank label is
        /// ignored. Column 0 must hold two space-separated tokens, and the second is the level
        /// number. Column 1 is not read. A repeated level overwrites the earlier row.
        /// </summary>
        public void LoadFrom(CSV csv)
        {
            parameters = new Dictionary<int, LevelParameters>();
            for (int i = 0; i < csv.RowCount(); i++)
            {
                LevelParameters parameter = new LevelParameters();
                if (string.IsNullOrEmpty(csv[i, 0]))
                {
                    break;
                }
                int level = int.Parse(csv[i, 0].Split(' ')[1]);
                parameter.pointsForStars = KilosToListOfInts(csv[i, 2].Split(','));
                // Column 3 is written as min-max, for example 3-10, and must have both parts.
                var difficultyMinMax = IntegersToListOfInts(csv[i, 3].Split('-'));
                parameter.phraseDifficultyMin = difficultyMinMax[0];
                parameter.phraseDifficultyMax = difficultyMinMax[1];
                parameter.stagesPerLevel = int.Parse(csv[i, 4]);
                parameter.difficultyNumbers = IntegersToListOfInts(csv[i, 5].Split(','));
                parameters[level] = parameter;
            }
        }

        private List<int> IntegersToListOfInts(string[] list)
        {
            List<int> result = new List<int>();
            foreach (var item in list)
            {
                result.Add(int.Parse(item));
            }
            return result;
        }

        /// <summary>
        /// Accepts plain integers or values with a k suffix. Suffixed values are read in invariant
        /// culture and rounded: 1.5k gives 1500, while 800 stays 800.
        /// </summary>
        private List<int> KilosToListOfInts(string[] list)
        {
            List<int> result = new List<int>();
            foreach (var item in list)
            {
                int points;
                if (item.Contains("k"))
                {
                    float value = float.Parse(item.Replace("k", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
                    points = Mathf.RoundToInt(value * 1000);
                }
                else
                    points = int.Parse(item);

                result.Add(points);
            }
            return result;
        }

        public Phrases.Phrase PickRandomPhrase(
            Phrases.CatSubPair forbiddenCatSubPair,
            int level,
            int stage,
            bool forceRandom
        )
        {
            // forceRandom skips the first two sources and leaves the stored next phrase untouched.
            Phrases.Phrase phrase = null;

            // If user served a specified phrase
            if (userData.IsLevelCrunchNextPhraseSet() && !forceRandom)
            {
                // The stored phrase is consumed before it is checked. A phrase that no longer
                // exists, or whose category is inactive, is discarded rather than kept for later.
                string nextPhrase = userData.LevelCrunchNextPhrase();
                userData.DeleteLevelCrunchNextPhrase();

                var nextPhraseObject = Singleton<Phrases>.Instance.Exists(nextPhrase) ? Singleton<Phrases>.Instance.FromString(nextPhrase) : null;
                if (
                    Singleton<Phrases>.Instance.Exists(nextPhrase)
                    && userData.IsCategoryActive(nextPhraseObject.catSubPair.category)
                )
                {
                    phrase = nextPhraseObject;
                }
            }

            if (phrase == null && !forceRandom)
            {
                // Var with index of first 100 phrases that user can see
                int showFirstPhrasesIndex = userData.LevelCrunchPreSelectedPhraseIndex();
                // Each examined entry advances the stored index, which stays in step with the
                // local counter. Entries skipped for an inactive category, and the one accepted,
                // are therefore not offered again.
                while (phrase == null && showFirstPhrasesIndex < Singleton<Phrases>.Instance.FirstPhrasesCount())
                {
                    var item = Singleton<Phrases>.Instance.PhraseFromFirstPhrases(showFirstPhrasesIndex);
                    userData.IncrementLevelCrunchPreSelectedPhraseIndex();
                    if (userData.IsCategoryActive(item.catSubPair.category))
                    {
                        phrase = item;
                    }
                    else
                    {
                        showFirstPhrasesIndex++;
                    }

                }
            }

            // The difficulty window depends on the stage and is then clamped to the level's range.
            // With min 3 and max 10: stages 1 and 2 use 3 to 7, the last stage uses 8 to 10, and
            // the others use 3 to 10. Stage 2 is tested first, so a level whose last stage is 2
            // still uses the early window.
            if (phrase == null)
            {
                int minDifficulty = parameters[level].phraseDifficultyMin;
                int maxDifficulty = parameters[level].phraseDifficultyMax;
                int start;
                int end;
                if (stage <= 2)
                {
                    start = minDifficulty;
                    end = minDifficulty + 4;
                }
                else if (stage == StagesForLevel(level))
                {
                    start = maxDifficulty - 2;
                    end = maxDifficulty;
                }
                else
                {
                    start = minDifficulty;
                    end = maxDifficulty;
                }
                start = Math.Max(start, minDifficulty);
                end = Math.Min(end, maxDifficulty);

                // Locked subcategories are excluded. The result can be null when nothing passes
                // the filters.
                phrase = Singleton<Phrases>.Instance.PickRandomPhrase(start, end, forbiddenCatSubPair, candidate => !Singleton<LockedSubcategories>.Instance.IsLocked(candidate.catSubPair));
            }

            return phrase;
        }

        public int StagesForLevel(int level)
        {
            return parameters[level].stagesPerLevel;
        }

        /// <summary>
        /// Hard-coded and independent of the table; stage 8 and any stage outside 1 to 8 get .55
        /// seconds.
        /// </summary>
        public float SecondsPerLetter(int stage)
        {
            switch (stage)
            {
                case 1: return 1f;
                case 2: return .9f;
                case 3: return .82f;
                case 4: return .75f;
                case 5: return .7f;
                case 6: return .65f;
                case 7: return .6f;
                case 8: return .55f;
                default: return .55f;
            }
        }

        public int DifficultyNumberFor(
            int level,
            int stage,
            int difficultyIncrement
        )
        {
            // stage is 1-based. The increment may be negative, but the result never drops below 1:
            // a table value of 3 with increment -5 gives 1.
            return Math.Max(1, parameters[level].difficultyNumbers[stage - 1] + difficultyIncrement);
        }

        public int LettersLeftBlank(int level, int stage, int phraseLength, int difficultyIncrement)
        {
            var difficultyNumber = DifficultyNumberFor(level, stage, difficultyIncrement);
            return Singleton<Difficulties>.Instance.LettersLeftBlankFor(difficultyNumber, phraseLength);
        }

        public int PointsForStars(int level, int index)
        {
            return parameters[level].pointsForStars[index];
        }

        /// <summary>
        /// Read back and cleared by the next PickRandomPhrase call that is not forced random.
        /// </summary>
        public void SetNextPhrase(string phrase)
        {
            userData.SetLevelCrunchNextPhrase(phrase);
        }
    }
}
