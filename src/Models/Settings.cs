/*
 * Stores user settings and applies them to the audio and push-notification managers. Sound and
 * notifications are kept in SecurePlayerPrefs and default to on. Their setters apply the new value
 * immediately before saving it, and Process reapplies the stored values.
 */
using Core;

namespace Models
{
  using SecPlayerPrefs;
  using UnityEngine;

  public class Settings : Singleton<Settings>
  {
    public void Process()
    {
      Singleton<AudioManager>.Instance.SoundEnabled(SoundEnabled);

      // Stored notification settings are applied here only after push registration has happened.
      if (Singleton<PushNotificationsManager>.Instance.HasRegisteredAlready())
      {
        Singleton<PushNotificationsManager>.Instance.EnableNotifications(NotificationsEnabled);
      }
    }

    public bool SoundEnabled
    {
      get
      {
        return SecurePlayerPrefs.GetBool(soundKey, true);
      }
      set
      {
        Singleton<AudioManager>.Instance.SoundEnabled(value);
        SecurePlayerPrefs.SetBool(soundKey, value);
      }
    }

    public bool NotificationsEnabled
    {
      get
      {
        return SecurePlayerPrefs.GetBool(notificationsKey, true);
      }
      set
      {
        Singleton<PushNotificationsManager>.Instance.EnableNotifications(value);
        SecurePlayerPrefs.SetBool(notificationsKey, value);
      }
    }

    public bool TypeFullPhrasesEnabled
    {
      get
      {
        // This setting is stored through PersistenceManager instead and defaults to off; changing
        // it affects nothing else.
        return Singleton<PersistenceManager>.Instance.GetBool(typeFullPhrasesKey, false);
      }
      set
      {
        Singleton<PersistenceManager>.Instance.SetBool(typeFullPhrasesKey, value);
      }
    }

    private const string soundKey = "settings/sound";
    private const string notificationsKey = "settings/notifications";
    private const string typeFullPhrasesKey = "settings/type-full-phrases";
  }
}
