// Stand-in for VoxelBusters NativePlugins (device features): the NPBinding entry point, in the global
// namespace as the game calls it. Every feature starts afresh on Host.OnReset.
using VoxelBusters.NativePlugins;

public static class NPBinding
{
	public static AddressBook AddressBook { get; private set; }
	public static GameServices GameServices { get; private set; }
	public static Sharing Sharing { get; private set; }
	public static UserInterface UI { get; private set; }
	public static Utility Utility { get; private set; }
	public static Billing Billing { get; private set; }
	public static NotificationService NotificationService { get; private set; }

	static NPBinding()
	{
		Reset();
		UnityEngine.Host.OnReset += Reset;
	}

	private static void Reset()
	{
		AddressBook = new AddressBook();
		GameServices = new GameServices();
		Sharing = new Sharing();
		UI = new UserInterface();
		Utility = new Utility();
		Billing = new Billing();
		NotificationService = new NotificationService();
	}
}
