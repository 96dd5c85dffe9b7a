/*
 * Chooses how to break a phrase's words over the available line rows and hands the chosen layout
 * to them. Phrases of 15 or more letters are wrapped greedily at 12 symbols. Shorter phrases are
 * wrapped at target widths from 12 down to 9, and layouts that need more rows than exist are
 * dropped. Preference rules then filter the rest, and the layout whose lines are most even in
 * length is kept. Test runs every known phrase through this and appends the text of each phrase
 * that throws to a file.
 */
using Models;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Views
{
    public class LinesView : MonoBehaviour
    {
        [SerializeField]
        private List<LineView> lineViews;

        public void Test() 
        {
            var phrases = Core.Singleton<Models.Phrases>.Instance.All();
            var unsupportedPhrases = "";
            foreach (var phrase in phrases)
            {
                try
                {
                    // Failures include a word longer than the line limit, or, for short phrases,
                    // no layout surviving, in which case the minimum over an empty list throws.
                    Set(PhraseInGameplay.From(phrase.text, 0));
                }
                catch (System.Exception)
                {
                    unsupportedPhrases += phrase.text + "\n";
                }
            }

            // The path is relative, and each run adds to what earlier runs wrote.
            System.IO.File.AppendAllText("unsupported-phrases.txt", unsupportedPhrases);
        }

        public void Set(PhraseInGameplay phrase)
        {
            List<List<PhraseInGameplay.Word>> lineLayouts = null;

            if (phrase.NumberOfLetters() >= 15)
            {
                // Greedy wrap aiming at 12 symbols, while a single word of up to 13 may fill a
                // line alone.
                lineLayouts = LineLayoutFor(phrase, 12, 13);
            }
            else
            {
                var layouts = new List<List<List<PhraseInGameplay.Word>>>();
                var differences = new List<int>();
                // Width 12 lets one word reach 13. For widths 9 to 11 the limit equals the target,
                // so a longer word throws and that width is skipped.
                for (int preferredLength = 12; preferredLength >= 9; --preferredLength)
                {
                    List<List<PhraseInGameplay.Word>> lineLayout = null;
                    try
                    {
                        lineLayout = LineLayoutFor(phrase, preferredLength, preferredLength == 12 ? 13 : preferredLength);

                        if (lineLayout.Count > lineViews.Count)
                        {
                            lineLayout = null;
                        }
                    }
                    catch (System.Exception) {}
                    if (lineLayout != null)
                    {
                        layouts.Add(lineLayout);
                    }
                }

                // One line of at most 9 symbols beats everything: if any layout has that, only
                // such layouts are kept.
                if (layouts.Any(layout => layout.Count == 1 && SymbolsIn(layout[0]) <= 9))
                {
                    layouts.RemoveAll(layout => !(layout.Count == 1 && SymbolsIn(layout[0]) <= 9));
                }
                else
                {
                    // Otherwise multi-line layouts beat single-line ones, and layouts whose every
                    // line is under 12 symbols beat the rest.
                    if (layouts.Any(layout => layout.Count > 1))
                    {
                        layouts.RemoveAll(layout => layout.Count == 1);
                    }

                    if (layouts.Any(layout => layout.All(line => SymbolsIn(line) < 12)))
                    {
                        layouts.RemoveAll(layout => layout.Any(line => SymbolsIn(line) >= 12));
                    }
                }

                foreach (var layout in layouts)
                {
                    differences.Add(DifferenceFor(layout));
                }
                // Picks the first layout with the smallest difference. Layouts were added from
                // width 12 downward, so ties go to the wider target.
                lineLayouts = layouts[differences.IndexOf(layouts.Min(l => DifferenceFor(l)))];
            }

            Set(lineLayouts);
        }

        /// <summary>
        /// Word symbols plus one space between each pair. For example, words of 3 and 4 symbols
        /// give 3 + 4 + 1 = 8.
        /// </summary>
        private int SymbolsIn(List<PhraseInGameplay.Word> line)
        {
            var length = 0;
            foreach (var word in line)
            {
                length += word.SymbolCount();
            }
            length += line.Count-1; // To count spaces.
            return length;
        }

        /// <summary>
        /// Greedy wrap. length starts at -1, so the first word costs no space. A line takes words
        /// while the running length stays within preferredLength, and the first word is always
        /// taken. For example, with preferred 9 and words of 4, 3 and 5 symbols: 4, then 4+1+3 = 8
        /// fits, then 8+1+5 = 14 does not, so the lines are [4, 3] and [5].
        /// </summary>
        private List<List<PhraseInGameplay.Word>> LineLayoutFor(PhraseInGameplay phrase, int preferredLength, int maxLineLength)
        {
            var words = new List<PhraseInGameplay.Word>(phrase.Words);
            var result = new List<List<PhraseInGameplay.Word>>();
            while (words.Count > 0)
            {
                var line = new List<PhraseInGameplay.Word>();
                if (words.Count > 0)
                {
                    // Only the word that opens each line is checked against maxLineLength, and one
                    // throw aborts the whole layout.
                    var fits = words[0].SymbolCount() <= maxLineLength;
                    if (!fits)
                    {
                        throw new System.Exception("Word doesn't fit in a line: " + words[0]);
                    }

                    var length = -1;
                    var firstTime = true;
                    while (fits && words.Count > 0)
                    {
                        length += 1 + words[0].SymbolCount();
                        // A word that does not fit ends the loop without being removed, so it
                        // opens the next line.
                        fits = length <= preferredLength;
                        if (firstTime || fits)
                        {
                            line.Add(words[0]);
                            words.RemoveAt(0);
                        }

                        firstTime = false;
                    }
                }
                result.Add(line);
            }
            return result;
        }

        /// <summary>
        /// Sums how far each line falls short of the longest one. For example, lines of 9 and 6
        /// give 0 + 3 = 3. A single line always scores 0.
        /// </summary>
        private int DifferenceFor(List<List<PhraseInGameplay.Word>> layout)
        {
            var lineLengths = new List<int>();
            foreach (var line in layout)
            {
                var lineLength = 0;
                foreach (var word in line)
                {
                    lineLength += word.SymbolCount();
                }
                lineLength += line.Count - 1;
                lineLengths.Add(lineLength);
            }
            var maxLength = lineLengths.Max();
            var result = 0;
            for (int i = 0; i < lineLengths.Count; ++i)
            {
                result += maxLength - lineLengths[i];
            }
            return result;
        }

        /// <summary>
        /// Rows beyond the layout get an empty word list, which hides their symbols, and are then
        /// deactivated. Used rows are activated before they are filled.
        /// </summary>
        private void Set(List<List<PhraseInGameplay.Word>> layout)
        {
            var index = 0;
            foreach (var line in lineViews)
            {
                if (index < layout.Count)
                {
                    line.gameObject.SetActive(true);
                    line.Set(layout[index]);
                }
                else
                {
                    line.Set(new List<PhraseInGameplay.Word>());
                    line.gameObject.SetActive(false);
                }
                ++index;
            }
        }

        public void Cleanup()
        {
            foreach (var lineView in lineViews)
            {
                // Each row passes the call on, so every symbol view drops its model.
                lineView.Cleanup();
            }
        }
    }
}
