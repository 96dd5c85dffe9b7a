using Core;
using UnityEngine;

namespace Views
{
    /// <summary>
    /// How many times the game was launched, this run included.
    /// </summary>
    public class AppRunsCounter : Singleton<AppRunsCounter>
    {
        private const string key = "app-runs";

        public void Awake()
        {
            PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
            PlayerPrefs.Save();
        }

        public int Value
        {
            get { return PlayerPrefs.GetInt(key, 0); }
        }
    }
}
