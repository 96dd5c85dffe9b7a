namespace Views
{
	/// <summary>
	/// A player of the backend as the buddy lists show it.
	/// </summary>
	public interface PlayFabUserModel
	{
		string PlayFabId { get; }
		string Username { get; }
		bool IsFriend { get; set; }
	}
}
