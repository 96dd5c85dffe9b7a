/*
 * Holds per-stage settings for the timed mode, read from a four-column table, and uses them for
 * phrase choice, seconds per letter and blank-letter counts. Every stage at or past the last
 * defined row reuses that row's settings through GetParametersFor.
 */
using Core;
using System.Collections.Generic;
using UnityEngine;

namespace Models
{
    public class TimeCrunchParameters : Singleton<TimeCrunchParameters>
    {
        private class StageParameters
        {
            public float secondsPerLetter;
            public int phraseDifficultyMin;
            public int phraseDifficultyMax;
            public int difficultyNumber;
        }

        private Dictionary<int, StageParameters> parameters;
        /// <summary>
        /// The table's last row sets this: the final one, or the one above a row with a blank label.
        /// </summary>
        private int lastDefinedStage;

        public void LoadDefaults()
        {
            CSV csv = CSV.FromFile("TimeCrunchParameters", 4, 1, '\t');
            LoadFrom(csv);
        }

        /// <summary>
        /// Column 0 holds two space-separated tokens, and the second is the stage number, which may
        /// end in + as in a label for 5+. Column 1 is seconds per letter in invariant culture,
        /// column 2 is the min-max difficulty and column 3 is the difficulty number. Reading stops
        /// at the first blank label.
        /// </summary>
        public void LoadFrom(CSV csv)
        {
            parameters = new Dictionary<int, StageParameters>();
            for (int i = 0; i < csv.RowCount(); i++)
            {
                if (string.IsNullOrEmpty(csv[i, 0]))
                    break;

                string name = csv[i, 0].Split(' ')[1];
                int stage = int.Parse(name.Replace("+", string.Empty));

                StageParameters value = new StageParameters();
                value.secondsPerLetter = float.Parse(csv[i, 1], System.Globalization.CultureInfo.InvariantCulture);
                var difficultyMinMax = IntegersToListOfInts(csv[i, 2].Split('-'));
                value.phraseDifficultyMin = difficultyMinMax[0];
                value.phraseDifficultyMax = difficultyMinMax[1];
                value.difficultyNumber = int.Parse(csv[i, 3]);

                // The right side is evaluated only when this is not the last row, which keeps
                // csv[i + 1, 0] in range.
                if (i == csv.RowCount() - 1 || string.IsNullOrEmpty(csv[i + 1, 0]))
                {
                    lastDefinedStage = stage;
                }

                parameters[stage] = value;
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

        public Phrases.Phrase PickRandomPhrase(
            Phrases.CatSubPair forbiddenCatSubPair,
            int stage
        )
        {
            // Difficulty bounds come from the stage's row, and locked subcategories are filtered
            // out. The result may be null.
            return Singleton<Phrases>.Instance.PickRandomPhrase(
                GetParametersFor(stage).phraseDifficultyMin,
                GetParametersFor(stage).phraseDifficultyMax,
                forbiddenCatSubPair,
                phrase => !Singleton<LockedSubcategories>.Instance.IsLocked(phrase.catSubPair)
            );
        }

        public float SecondsPerLetter(int stage)
        {
            return GetParametersFor(stage).secondsPerLetter;
        }

        public int DifficultyNumberFor(int stage, bool decrementDifficultyByOne)
        {
            // Lowers the difficulty by one when asked, but never below 1.
            return Mathf.Max(1, GetParametersFor(stage).difficultyNumber - (decrementDifficultyByOne ? 1 : 0));
        }

        public int LettersLeftBlank(int stage, int phraseLength, bool decrementDifficultyByOne)
        {
            var difficultyNumber = DifficultyNumberFor(stage, decrementDifficultyByOne);
            return Singleton<Difficulties>.Instance.LettersLeftBlankFor(difficultyNumber, phraseLength);
        }

        /// <summary>
        /// Example: with rows for stages 1 to 5 and the last labelled 5+, stage 3 reads row 3,
        /// while stages 5 and 12 both read row 5. Every stage below lastDefinedStage must have its
        /// own row.
        /// </summary>
        private StageParameters GetParametersFor(int stage)
        {
            if (stage < lastDefinedStage)
            {
                return parameters[stage];
            }
            return parameters[lastDefinedStage];
        }
    }
}
