/*
 * Loads titles from a text resource, one per line, and hands out random ones.
 */
using Core;
using System.Linq;
using UnityEngine;

namespace Models
{
    public class StageWinTitles : Singleton<StageWinTitles>
    {
        private System.Collections.Generic.List<string> titles;
        private string lastPickedTitle;

        public StageWinTitles() { }

        public void Awake()
        {
            string contents = (Resources.Load("WinStageTitles") as TextAsset).text;
            this.titles = contents.Split('\n').ToList();
        }

        public string PickOne()
        {
            string randomTitle;
            do
            {
                // Redraws until the title differs from the previous pick, so two calls in a row
                // never return the same line.
                randomTitle = titles[Random.Range(0, titles.Count)];
            }
            while (randomTitle == lastPickedTitle);
            lastPickedTitle = randomTitle;
            return randomTitle;
        }
    }
}
