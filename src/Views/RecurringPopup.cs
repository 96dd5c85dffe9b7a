/*
 * Base class for popups that can appear repeatedly; subclasses override MustShow, Show and the key
 * prefix. Values live in SecurePlayerPrefs under the prefix plus a name, made user-specific by the
 * persistence manager, and each write is saved at once. Logins forwards to RecurringPopups.
 */
using Core;
using Models;
using System;
using SecPlayerPrefs;
using UnityEngine;

namespace Views
{
public class RecurringPopup : MonoBehaviour
{
    public virtual bool MustShow()
    {
        return false;
    }

    public virtual void Show(Action callback)
    {
    }

    protected virtual string PersistencePrefix()
    {
        return string.Empty;
    }

    protected int GetInt(string key, int defaultValue)
    {
        return SecurePlayerPrefs.GetInt(PersistenceKeyFor(key), defaultValue);
    }

    protected void SetInt(string key, int value)
    {
        SecurePlayerPrefs.SetInt(PersistenceKeyFor(key), value);
        SecurePlayerPrefs.Save();
    }

    protected DateTime GetDate(string key, DateTime defaultValue)
    {
        string persistenceKey = PersistenceKeyFor(key);
        // The stored string is deserialized only when the key exists; otherwise the caller's
        // default is returned.
        if (!SecurePlayerPrefs.HasKey(persistenceKey))
        {
            return defaultValue;
        }
        return Util.DeserializeDate(SecurePlayerPrefs.GetString(persistenceKey, string.Empty));
    }

    protected void SetDate(string key, DateTime value)
    {
        SecurePlayerPrefs.SetString(PersistenceKeyFor(key), Util.SerializeDate(value));
        SecurePlayerPrefs.Save();
    }

    protected bool Exists(string key)
    {
        return SecurePlayerPrefs.HasKey(PersistenceKeyFor(key));
    }

    private string PersistenceKeyFor(string key)
    {
        // For example, "times-displayed" with the prefix "recurring-popup-1-" becomes
        // "recurring-popup-1-times-displayed" before the user-specific key is derived.
        return Core.PersistenceManager.Instance.GetUserKey(PersistencePrefix() + key);
    }

    public int Logins {
        get {
            return RecurringPopups.Instance.Logins;
        }
    }
}
}
