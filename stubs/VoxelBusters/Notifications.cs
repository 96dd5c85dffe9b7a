// Stand-in for VoxelBusters NativePlugins (device features): notifications. It records the
// registration and whether notifications are on; the device allows them unless a test denies.
namespace VoxelBusters.NativePlugins
{
	public class NotificationService
	{
		/// <summary>Test side: whether the device allows this app's notifications.</summary>
		public bool Allowed = true;

		/// <summary>Test side: how many times the app registered, and whether notifications are on.</summary>
		public int RegisterCount { get; private set; }
		public bool IsEnabled { get; private set; }

		/// <summary>Registers for notifications (the device asks the player once); they are then on.</summary>
		public void Register()
		{
			RegisterCount++;
			IsEnabled = true;
		}

		public bool AreNotificationsAllowed()
		{
			return Allowed;
		}

		public void SetNotificationsEnabled(bool enabled)
		{
			IsEnabled = enabled;
		}
	}
}
