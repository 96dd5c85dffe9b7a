using Core;
using SecPlayerPrefs;
using System.Collections.Generic;
using UnityEngine;

namespace Views
{
    /// <summary>
    /// Stores the set of texted phone numbers for each user in SecurePlayerPrefs under a per-user
    /// "sharedContacts" key. Track merges new numbers into the stored list and saves at once;
    /// Tracked reads the list back as a set. Both default to an empty string when nothing has been
    /// stored yet.
    /// </summary>
    public class UsedContactsTracker : MonoBehaviour
    {
        public void Track(HashSet<string> phoneNumbers)
        {
            var key = PersistenceManager.Instance.GetUserKey("sharedContacts");
            var serialized = SecurePlayerPrefs.GetString(key, string.Empty);
            // New numbers are merged into the stored list instead of replacing it, so numbers from
            // earlier invites are kept.
            serialized = Util.AddAllToPersistentList(serialized, phoneNumbers);
            SecurePlayerPrefs.SetString(key, serialized);
            SecurePlayerPrefs.Save();
        }

        public HashSet<string> Tracked()
        {
            var key = PersistenceManager.Instance.GetUserKey("sharedContacts");
            var serialized = SecurePlayerPrefs.GetString(key, string.Empty);
            return new HashSet<string>(Util.FromCsv<string>(serialized));
        }
    }
}
