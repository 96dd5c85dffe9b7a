/*
 * Fills one row of symbol views from a list of words, puts a blank symbol between words, and hides
 * the views left over.
 */
using Models;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Views
{
    public class LineView : MonoBehaviour
    {
        [SerializeField]
        private List<SymbolView> symbolViews;

        /// <summary>
        /// Symbols are written from view 0 onward, so a row holds at most as many symbols as it has
        /// views; needing more throws on the index. No space follows the last word or a word ending
        /// in '-'. An empty list hides every view.
        /// </summary>
        public void Set(List<PhraseInGameplay.Word> words)
        {
            var index = 0;
            if (words.Count > 0)
            {
                foreach (var word in words)
                {
                    foreach (var symbol in word.Symbols())
                    {
                        symbolViews[index++].Set(symbol);
                    }

                    if (word != words[words.Count-1] && word.Symbols().Last().character != '-') 
                    {
                        symbolViews[index++].Set(new PhraseInGameplay.Symbol(0, ' '));
                    }
                }
            }
            while (index < symbolViews.Count)
            {
                symbolViews[index++].gameObject.SetActive(false);
            }
        }

        public int Length
        {
            get
            {
                return this.symbolViews.Count;
            }
        }

        public void Cleanup()
        {
            foreach (var symbol in symbolViews)
            {
                symbol.Cleanup();
            }
        }
    }
}
