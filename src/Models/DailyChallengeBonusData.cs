/*
 * Downloads a CSV of daily bonus content in a coroutine and keeps it as a map from calendar date
 * to a theme plus five clue/answer pairs, then answers queries about the current local day. Fetch
 * clears old data and starts FetchInternal. On success FetchInternal fills entries through
 * LoadFrom, and on a download or parse failure it leaves entries null. Callers can poll IsFetching
 * to know when the result is settled. The today queries return false or null while entries is
 * null, so they can be called before, during and after a failed fetch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using System;

namespace Models
{
    public class DailyChallengeBonusData : Core.Singleton<DailyChallengeBonusData>
	{
        [SerializeField]
        string url = "http://content.example/bonuscontent.csv";
        /// <summary>
        /// True from Fetch until the coroutine finishes, on success or failure, and blocks a second
        /// Fetch while a download is running.
        /// </summary>
        bool isFetching;

        public class ClueAnswerPair
        {
            public string clue;
            public string answer;
        }

        public class Entry
		{
            public string theme;
            public List<ClueAnswerPair> clueAnswerPairs;
		}

        /// <summary>
        /// Keys are dates at midnight with no time part, built the same way by ParseDate and
        /// DateForToday so lookups match; null until a fetch has parsed successfully.
        /// </summary>
        Dictionary<DateTime, Entry> entries;

        public void Fetch()
        {
            if (isFetching)
                throw new Exception("Daily challenge bonus: Already fetching data.");

            // Clearing first means the today queries report nothing during the download and after
            // a failed one, instead of returning stale data.
            entries = null;
            isFetching = true;
            StartCoroutine(FetchInternal());
        }

        IEnumerator FetchInternal()
        {
            WWW www = new WWW(url);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    // Any exception from LoadFrom, including a malformed date, lands in the catch
                    // below and discards the whole partly filled table.
                    LoadFrom(new CSV(www.text, 12, 1, ','));
                }
                catch (Exception)
                {
                    D.Log("Parsing Daily Challenge bonus data failed.");
                    entries = null;
                }
            }
            else
            {
                D.Log("Loading Daily Challenge bonus data failed.");
            }
            // Reached on every path, so Fetch can be called again after a failure.
            isFetching = false;
        }

        public bool IsFetching()
        {
            return isFetching;
        }

        void LoadFrom(CSV csv)
        {
            entries = new Dictionary<DateTime, Entry>();

            for (int i = 0; i < csv.RowCount(); i++)
            {
                // An empty date cell ends parsing; rows after it are ignored even if they are
                // filled.
                if (string.IsNullOrEmpty(csv[i, 0])) break;

                DateTime time = ParseDate(csv[i, 0]);
                Entry entry = new Entry();
                entry.theme = csv[i, 1];
                entry.clueAnswerPairs = new List<ClueAnswerPair>();

                const int pairsPerRow = 5;
                for (int j = 0; j < pairsPerRow; ++j)
                {
                    // Pair j reads columns 2+2j and 3+2j, so the five pairs fill columns 2 through
                    // 11 after the date and theme.
                    int index = 2 + 2 * j;
                    var pair = new ClueAnswerPair();
                    pair.clue = csv[i, index];
                    pair.answer = csv[i, index + 1];
                    entry.clueAnswerPairs.Add(pair);
                }

                // The indexer lets a later row with the same date replace an earlier one rather
                // than throw.
                entries[time] = entry;
            }
        }

        DateTime ParseDate(string str)
        {
            // Fields are read in the order month/day/year: the first slash-separated part is the
            // month, the second is the day and the third is the year.
            string[] parts = str.Split('/');
            int day = int.Parse(parts[1]);
            int month = int.Parse(parts[0]);
            int year = int.Parse(parts[2]);
            return new DateTime(year, month, day);
        }

		public bool HasEntryForToday()
		{
            return entries != null && entries.ContainsKey(DateForToday());
		}
     
        public Entry EntryForToday()
        {
            return HasEntryForToday() ? entries[DateForToday()] : null;
        }

        public bool IsWeeklyBonus()
        {
            // Sunday is checked on today's date, and only when there is an entry for today.
            return HasEntryForToday() && DateForToday().DayOfWeek == DayOfWeek.Sunday; 
        }

        DateTime DateForToday()
        {
            return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        }
    }
}
