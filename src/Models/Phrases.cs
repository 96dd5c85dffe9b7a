/*
 * Loads the phrase table for the player's region and serves phrases by difficulty, category and
 * text. LoadFrom groups phrases into lists keyed by integer difficulty and shares one CatSubPair
 * object per category and subcategory pair. It also keeps the first hundred rows for the level
 * mode's opening sequence. PickRandomPhrase gathers a difficulty range, removes excluded phrases,
 * and picks one at random; exclusion covers category, user settings, a caller filter, prior use
 * and word length. MarkAsUsed feeds the used set, which is emptied once it exhausts the
 * candidates. Phrases are compared by reference, so callers must pass back the same loaded
 * objects.
 */
using Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Models
{
    public class Phrases : Singleton<Phrases>
    {
        public class CatSubPair
        {
            public string category;
            public string subCategory;

            public CatSubPair(string category, string subCategory)
            {
                this.category = category;
                this.subCategory = subCategory;
            }

            /// <summary>
            /// Compares the category only; the subcategory is ignored.
            /// </summary>
            public bool CategoryMatchesThatOf(CatSubPair catSubPair)
            {
                return category == catSubPair.category;
            }
        }

        public class Phrase
        {
            public string text;
            public CatSubPair catSubPair;

            public Phrase(string text, CatSubPair catSubPair)
            {
                this.text = text;
                this.catSubPair = catSubPair;
            }

            /// <summary>
            /// Counts characters without spaces, so ice cream gives 8; hyphens still count.
            /// </summary>
            public int Length
            {
                get
                {
                    return text.Replace(" ", string.Empty).Length;
                }
            }

            /// <summary>
            /// Splits words on spaces and then on hyphens, and every piece except the last keeps
            /// its hyphen: well-known yields well- and known, both of length 5. A hyphenated
            /// compound therefore passes when its pieces are short, even if the whole word is
            /// longer than amount.
            /// </summary>
            public bool HasWordLongerThan(int amount)
            {
                List<string> words = new List<string>();
                var allWords = text.Split(' ');
                foreach (var word in allWords)
                {
                    var parts = word.Split('-');
                    for (int i = 0; i < parts.Count() - 1; i++)
                    {
                        parts[i] = parts[i] + "-";
                    }
                    words.AddRange(parts);
                }

                return words.Any(word => word.Length > amount);
            }
        }

        private const string defaultCountryCode = "US";
        /// <summary>
        /// Rows with an index below this value go into firstPhrases.
        /// </summary>
        private const int numFirstPhrases = 100;

        private Dictionary<int, List<Phrase>> phrases;
        private List<CatSubPair> catSubPairs;
        private HashSet<string> categories;

        /// <summary>
        /// The HashSet uses reference equality, since Phrase does not override Equals.
        /// </summary>
        private HashSet<Phrase> usedPhrases;
        private List<Phrase> firstPhrases;

        private const int maxSupportedWordLength = 13;

        public void LoadDefaults()
        {
            CSV csv = CSV.FromFile(FileName(), 5, 1, '\t');
            LoadFrom(csv);
        }

        /// <summary>
        /// An empty region falls back to US. The region is upper-cased so the switch matches codes
        /// written in any case.
        /// </summary>
        string FileName()
        {
            string playerCountryCode = PreciseLocale.GetRegion().ToUpper();
            string countryCode = !string.IsNullOrEmpty(playerCountryCode) ? playerCountryCode : defaultCountryCode;
            return FileNameFor(countryCode);
        }

        /// <summary>
        /// Several countries share one file; any code not listed gets the default file.
        /// </summary>
        string FileNameFor(string countryCode)
        {
            switch (countryCode)
            {
                case "AG":
                case "BS":
                case "BB":
                case "BZ":
                case "CA":
                case "GD":
                case "GY":
                case "JM":
                case "PR":
                case "KN":
                case "TT":
                case "US": return "Phrases-AG-BS-BB-BZ-CA-GD-GY-JM-PR-KN-TT-US";
                case "AT": return "Phrases-AT";
                case "AU":
                case "NZ": return "Phrases-AU-NZ";
                case "CN": return "Phrases-CN";
                case "DE": return "Phrases-DE";
                case "ES": return "Phrases-ES";
                case "FR": return "Phrases-FR";
                case "GB": return "Phrases-GB";
                case "ID": return "Phrases-ID";
                case "IE": return "Phrases-IE";
                case "IL": return "Phrases-IL";
                case "IN": return "Phrases-IN";
                case "IT": return "Phrases-IT";
                case "JP": return "Phrases-JP";

                case "MX": return "Phrases-MX";
                case "MY": return "Phrases-MY";
                case "NG": return "Phrases-NG";
                case "NL": return "Phrases-NL";
                case "PH": return "Phrases-PH";
                case "PK": return "Phrases-PK";
                case "PL": return "Phrases-PL";

                case "SE":
                case "NO":
                case "DK":
                case "FI":
                case "IS": return "Phrases-SE-NO-DK-FI-IS";

                case "SG": return "Phrases-SG";
                case "ZA": return "Phrases-ZA";
                default: return "Phrases-Default";
            }
        }

        /// <summary>
        /// Reloading replaces every collection, including the used set, so older Phrase objects no
        /// longer count as used or match DifficultyOf. Reading stops at the first row missing
        /// category, text or difficulty; an empty subcategory is allowed. The difficulty must parse
        /// as an integer, or int.Parse throws.
        /// </summary>
        public void LoadFrom(CSV csv)
        {
            phrases = new Dictionary<int, List<Phrase>>();
            catSubPairs = new List<CatSubPair>();
            categories = new HashSet<string>();
            usedPhrases = new HashSet<Phrase>();
            firstPhrases = new List<Phrase>();

            for (int i = 0; i < csv.RowCount(); i++)
            {
                if (
                    string.IsNullOrEmpty(csv[i, 0])
                    || string.IsNullOrEmpty(csv[i, 2])
                    || string.IsNullOrEmpty(csv[i, 3])
                )
                {
                    break;
                }

                var category = csv[i, 0];
                categories.Add(category);
                var subCategory = csv[i, 1];
                var text = csv[i, 2];
                var difficulty = int.Parse(csv[i, 3]);

                if (!phrases.ContainsKey(difficulty))
                {
                    phrases[difficulty] = new List<Phrase>();
                }

                var phrase = new Phrase(text, FindOrAdd(category, subCategory));
                phrases[difficulty].Add(phrase);

                // Reading stops at the first incomplete row, so firstPhrases holds up to the first
                // 100 rows in file order.
                if (i < numFirstPhrases)
                {
                    firstPhrases.Add(phrase);
                }
            }
        }

        /// <summary>
        /// The linear search keeps one shared instance per pair, so phrases with the same pair hold
        /// the same object.
        /// </summary>
        private CatSubPair FindOrAdd(string category, string subCategory)
        {
            CatSubPair csp = catSubPairs.Find(item => item.category == category && item.subCategory == subCategory);
            if (csp != null)
            {
                return csp;
            }

            csp = new CatSubPair(category, subCategory);
            catSubPairs.Add(csp);
            return csp;
        }


        // The returned phrase will be between minDifficulty and maxDifficulty, and will not belong
        // to forbiddenCatSubPair, if passed. In addition, all of the phrase words will have length
        // less than or equal to the maximum supported word length.

        public Phrase PickRandomPhrase(int minDifficulty, int maxDifficulty, CatSubPair forbiddenCatSubPair, Predicate<Phrase> filter = null)
        {
            List<Phrase> list = new List<Phrase>();
            // Every difficulty from min to max must have at least one phrase in the table;
            // otherwise the dictionary lookup throws.
            for (int i = minDifficulty; i <= maxDifficulty; i++)
            {
                list.AddRange(phrases[i]);
            }
            if (forbiddenCatSubPair != null)
            {
                // Removes the whole category of forbiddenCatSubPair, not just that subcategory.
                list.RemoveAll(phrase => phrase.catSubPair.CategoryMatchesThatOf(forbiddenCatSubPair));
            }

            list.RemoveAll(phrase => !User.Data.IsCategoryActive(phrase.catSubPair.category) || User.Data.IsBrandsCategoryAndDidntPuchaseInifiniteSwaps(phrase.catSubPair.category));

            if (filter != null)
            {
                list.RemoveAll(phrase => !filter(phrase));
            }

            list.RemoveAll(phrase => usedPhrases.Contains(phrase));
            list.RemoveAll(phrase => phrase.HasWordLongerThan(maxSupportedWordLength));

            // If every candidate was removed and some phrases were marked used, the entire used
            // set is cleared, not only this range, and the search runs again. The second pass
            // starts with an empty used set, so it returns a phrase or null without recursing
            // further.
            if (list.Count == 0)
            {
                if (usedPhrases.Count > 0)
                {
                    usedPhrases.Clear();
                    return PickRandomPhrase(minDifficulty, maxDifficulty, forbiddenCatSubPair, filter);
                }
                else
                {
                    return null;
                }
            }

            // Unity's integer Random.Range excludes the upper bound, so the index runs from 0 to
            // Count minus 1.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public void MarkAsUsed(Phrase phrase)
        {
            usedPhrases.Add(phrase);
        }

        /// <summary>
        /// Built anew on each read, so callers can change the result without affecting the stored
        /// set.
        /// </summary>
        public HashSet<string> Categories
        {
            get
            {
                return new HashSet<string>(categories.Where(category => !User.Data.IsBrandsCategoryAndDidntPuchaseInifiniteSwaps(category)));
            }
        }

        public List<Phrase> All()
        {
            List<Phrase> all = new List<Phrase>();
            foreach (var list in phrases.Values)
            {
                all.AddRange(list);
            }
            return all;
        }

        /// <summary>
        /// Scans every list linearly, comparing by reference; returns -1 for a phrase that did not
        /// come from the current load.
        /// </summary>
        public int DifficultyOf(Phrase phrase)
        {
            foreach (var kvp in phrases)
            {
                foreach (var p in kvp.Value)
                {
                    if (p == phrase)
                    {
                        return kvp.Key;
                    }
                }
            }

            return -1;
        }

        public int FirstPhrasesCount()
        {
            return firstPhrases.Count();
        }

        public Phrase PhraseFromFirstPhrases(int index)
        {
            return firstPhrases[index];
        }

        /// <summary>
        /// Throws instead of returning null when the pair was not loaded.
        /// </summary>
        public CatSubPair GetCatSubPair(string category, string subcategory)
        {
            var result = catSubPairs.Find(catSubPair => catSubPair.category == category && catSubPair.subCategory == subcategory);
            if (result == null)
            {
                throw new Exception("Category/subcategory pair not found: " + category + "/" + subcategory);
            }
            return result;
        }

        /// <summary>
        /// Case-insensitive through ToLower, and rebuilds the full list on every call.
        /// </summary>
        public bool Exists(string phraseStr)
        {
            return All().Any(phrase => phrase.text.ToLower() == phraseStr.ToLower());
        }

        /// <summary>
        /// First throws when nothing matches, so callers check Exists first, as
        /// LevelCrunchParameters.PickRandomPhrase does.
        /// </summary>
        public Phrase FromString(string phraseStr)
        {
            return All().First(phrase => phrase.text.ToLower() == phraseStr.ToLower());
        }
    }
}
