/*
 * Loads a table that maps a difficulty number and a phrase length to how many letters stay blank.
 * LoadDefaults reads the tab-separated "Difficulties" file. LoadFrom turns each row into a length
 * range attached to its difficulty. LettersLeftBlankFor then scans that difficulty's ranges in
 * file order. LoadFrom or LoadDefaults must run before any lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Core;

namespace Models
{
    public class Difficulties : Core.Singleton<Difficulties>
    {
        class Range
        {
            public int minCharacters, maxCharacters;
            public int lettersLeftBlank;
        }

        /// <summary>
        /// Ranges for each difficulty, kept in the order their rows appeared; a later LoadFrom
        /// replaces the whole table.
        /// </summary>
        Dictionary<int, List<Range>> parameters;
        int firstValueForLettersInPhrase, lastValueForLettersInPhrase;

        public void LoadDefaults()
        {
            CSV csv = CSV.FromFile("Difficulties", 3, 1, '\t');
            LoadFrom(csv);
        }

        // format = (min)-(max), <(max), (min)+
        public void LoadFrom(CSV csv)
        {            
            parameters = new Dictionary<int, List<Range>>();
            for (int i = 0; i < csv.RowCount(); i++)
            {
                int difficulty = int.Parse(csv[i, 0]);
                if (parameters.ContainsKey(difficulty) == false)
                {
                    parameters[difficulty] = new List<Range>();
                }

                string constraints = csv[i, 1];
                int minVal, maxVal;
                // The checks run in this order, so "<8" gives 1 to 8, "15+" gives 15 to
                // int.MaxValue, and "8-14" gives 8 to 14; an empty constraint throws on the index
                // before any check.
                if (constraints[0] == '<')
                {
                    minVal = 1;
                    maxVal = int.Parse(constraints.Replace("<", string.Empty));
                }
                else if (constraints[constraints.Length - 1] == '+')
                {
                    minVal = int.Parse(constraints.Replace("+", string.Empty));
                    maxVal = int.MaxValue;
                }
                else if (constraints.Contains("-"))
                {
                    string[] values = constraints.Split('-');
                    minVal = int.Parse(values[0]);
                    maxVal = int.Parse(values[1]);
                }
                else
                {
                    throw new Exception("Unexpected format.");
                }

                int blanks = int.Parse(csv[i, 2]);

                Range r = new Range();
                r.minCharacters = minVal; r.maxCharacters = maxVal; r.lettersLeftBlank = blanks;
                parameters[difficulty].Add(r);
            }            
        }

        public int LettersLeftBlankFor(int difficultyNumber, int phraseLength)
        {
            // An unknown difficulty number throws here from the dictionary indexer, and when
            // ranges overlap the row listed first wins.
            foreach (Range r in parameters[difficultyNumber])
            {
                if (Util.IsBetween(phraseLength, r.minCharacters, r.maxCharacters))
                {
                    return r.lettersLeftBlank;
                }
            }
            // Reached when no range of that difficulty covers the length, for example when its
            // ranges all start above the phrase length.
            throw new Exception("Letters left blank not found for difficulty number " + difficultyNumber + " and phrase length " + phraseLength);

        }
    }
}
