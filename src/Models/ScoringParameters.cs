/*
 * Maps phrase length to points per solved letter, read from a two-column table of length ranges.
 * LoadFrom expands each range into one dictionary entry per length. It also records the bounds
 * below and above which PointsPerLetterSolvedForPhraseLength stops looking up exact entries.
 */
using Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Models
{
    public class ScoringParameters : Singleton<ScoringParameters>
    {
        private class Entry
        {
            public int pointsPerLetterSolved;
        }

        private Dictionary<int, Entry> parameters;

        private int firstLimit;
        private int lastLimit;

        public void LoadDefaults()
        {
            CSV csv = CSV.FromFile("ScoringParameters", 2, 1, '\t');
            LoadFrom(csv);
        }

        /// <summary>
        /// Every row above the last is written a-b, and the last is written n+. Example: 3-5 with
        /// 10, 6-8 with 15 and 9+ with 20 gives entries for lengths 3 to 9, firstLimit 2 and
        /// lastLimit 9. Rows with a blank label are skipped, not treated as the end.
        /// </summary>
        public void LoadFrom(CSV csv)
        {
            parameters = new Dictionary<int, Entry>();
            for (int i = 0; i < csv.RowCount(); i++)
            {
                var phraseLengthField = csv[i, 0];
                if (string.IsNullOrEmpty(phraseLengthField))
                {
                    continue;
                }

                int lower;
                int upper;
                if (i == csv.RowCount() - 1)
                {
                    lower = int.Parse(phraseLengthField.Replace("+", string.Empty));
                    upper = lower;
                    lastLimit = lower;
                }
                else
                {
                    var range = IntegersToListOfInts(phraseLengthField.Split('-'));
                    lower = range[0];
                    upper = range[1];
                    if (i == 0)
                    {
                        // Set from the first row only; lengths up to this value score zero.
                        firstLimit = lower - 1;
                    }
                }

                for (int phraseLength = lower; phraseLength <= upper; phraseLength++)
                {
                    Add(phraseLength, int.Parse(csv[i, 1]));
                }
            }
        }

        private void Add(int phraseLength, int pointsPerLetterSolved)
        {
            Entry p = new Entry();
            p.pointsPerLetterSolved = pointsPerLetterSolved;

            parameters[phraseLength] = p;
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
        /// With the example above, length 2 gives 0, length 4 gives 10 and length 12 gives 20.
        /// Every length between the limits needs an entry, so the ranges must leave no gaps.
        /// </summary>
        public int PointsPerLetterSolvedForPhraseLength(int phraseLength)
        {
            if (phraseLength <= firstLimit)
            {
                return 0;
            }
            if (phraseLength >= lastLimit)
            {
                return parameters[lastLimit].pointsPerLetterSolved;
            }

            return parameters[phraseLength].pointsPerLetterSolved;
        }
    }
}
