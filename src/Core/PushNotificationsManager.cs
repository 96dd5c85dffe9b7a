using UnityEngine;

namespace Core
{
	/// <summary>
	/// Asks the device once for push notifications, remembers it, and switches them on or off.
	/// </summary>
	public class PushNotificationsManager : Singleton<PushNotificationsManager>
	{
		private const string registeredKey = "push-notifications-registered";

		public bool HasRegisteredAlready()
		{
			return PlayerPrefs.GetInt(registeredKey, 0) == 1;
		}

		public bool AreNotificationsAllowed()
		{
			return NPBinding.NotificationService.AreNotificationsAllowed();
		}

		public void Register()
		{
			NPBinding.NotificationService.Register();
			PlayerPrefs.SetInt(registeredKey, 1);
			PlayerPrefs.Save();
		}

		public void EnableNotifications(bool enabled)
		{
			NPBinding.NotificationService.SetNotificationsEnabled(enabled);
		}
	}
}
