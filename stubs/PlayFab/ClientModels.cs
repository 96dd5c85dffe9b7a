// Stand-in for the PlayFab client SDK: the request, result and record types the game's calls use,
// and PlayFab.Json's JsonObject (cloud function results). Plain data; the work is in PlayFabServer.
using System.Collections.Generic;

namespace PlayFab.Json
{
	/// <summary>A cloud function's result: names to values (numbers, strings, booleans).</summary>
	public class JsonObject : Dictionary<string, object>
	{
	}
}

namespace PlayFab.ClientModels
{
	public class LoginWithFacebookRequest
	{
		public string TitleId;
		public string AccessToken;
		public bool CreateAccount;
	}

	public class LoginWithPlayFabRequest
	{
		public string TitleId;
		public string Username;
		public string Password;
	}

	public class LoginResult
	{
		public string PlayFabId;
		public bool NewlyCreated;
	}

	public class RegisterPlayFabUserRequest
	{
		public string TitleId;
		public string Username;
		public string Email;
		public string Password;
		public bool RequireBothUsernameAndEmail;
		public string DisplayName;
	}

	public class RegisterPlayFabUserResult
	{
		public string PlayFabId;
		public string Username;
	}

	public class AddUsernamePasswordRequest
	{
		public string Username;
		public string Email;
		public string Password;
	}

	public class AddUsernamePasswordResult
	{
		public string Username;
	}

	public class UserDataRecord
	{
		public string Value;
	}

	public class GetUserDataRequest
	{
		public string PlayFabId;
		public List<string> Keys;
	}

	public class GetUserDataResult
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
	}

	public class UpdateUserDataResult
	{
	}

	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
	}

	public class StatisticUpdate
	{
		public string StatisticName;
		public int Value;
	}

	/// <summary>
	/// Names no statistics here, unlike PlayFab's request, which can ask for chosen ones only; the
	/// stub call always returns every statistic.
	/// </summary>
	public class GetPlayerStatisticsRequest
	{
	}

	public class GetPlayerStatisticsResult
	{
		public List<StatisticValue> Statistics;
	}

	public class UpdatePlayerStatisticsRequest
	{
		public List<StatisticUpdate> Statistics;
	}

	public class UpdatePlayerStatisticsResult
	{
	}

	public class SendAccountRecoveryEmailRequest
	{
		public string Email;
		public string TitleId;
	}

	public class SendAccountRecoveryEmailResult
	{
	}

	public class UpdateUserTitleDisplayNameRequest
	{
		public string DisplayName;
	}

	public class UpdateUserTitleDisplayNameResult
	{
	}

	public class LinkFacebookAccountRequest
	{
		public string AccessToken;
		public bool ForceLink;
	}

	public class LinkFacebookAccountResult
	{
	}

	public class UserFacebookInfo
	{
		public string FacebookId;
	}

	public class UserAccountInfo
	{
		public string PlayFabId;
		public string Username;
		public UserFacebookInfo FacebookInfo;
	}

	public class GetPlayerCombinedInfoRequestParams
	{
		public bool GetUserAccountInfo;
		public bool GetUserInventory;
		public bool GetUserVirtualCurrency;
		public bool GetUserData;
		public bool GetUserReadOnlyData;
		public bool GetCharacterInventories;
		public bool GetCharacterList;
		public bool GetTitleData;
		public bool GetPlayerStatistics;
	}

	public class GetPlayerCombinedInfoRequest
	{
		public string PlayFabId;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class GetPlayerCombinedInfoResultPayload
	{
		public UserAccountInfo AccountInfo;
		public Dictionary<string, UserDataRecord> UserData;
	}

	public class GetPlayerCombinedInfoResult
	{
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class GetAccountInfoRequest
	{
		public string PlayFabId;
		public string Username;
		public string Email;
	}

	public class GetAccountInfoResult
	{
		public UserAccountInfo AccountInfo;
	}

	public class GetFriendLeaderboardRequest
	{
		public string StatisticName;
		public int StartPosition;
		public int? MaxResultsCount;
		public bool IncludeSteamFriends;
		public bool IncludeFacebookFriends;
	}

	public class PlayerLeaderboardEntry
	{
		public string PlayFabId;
		public string DisplayName;
		public int StatValue;
	}

	public class GetLeaderboardResult
	{
		public List<PlayerLeaderboardEntry> Leaderboard;
	}

	/// <summary>
	/// Only the id can be given here, whereas PlayFab's AddFriendRequest can also name the friend
	/// by username, email or display name.
	/// </summary>
	public class AddFriendRequest
	{
		public string FriendPlayFabId;
	}

	public class AddFriendResult
	{
	}

	public class RemoveFriendRequest
	{
		public string FriendPlayFabId;
	}

	public class RemoveFriendResult
	{
	}

	public class GetFriendsListRequest
	{
		public bool IncludeSteamFriends;
		public bool IncludeFacebookFriends;
	}

	public class FriendInfo
	{
		public string FriendPlayFabId;
		public string Username;
		public UserFacebookInfo FacebookInfo;
	}

	public class GetFriendsListResult
	{
		public List<FriendInfo> Friends;
	}

	public class ExecuteCloudScriptRequest
	{
		public string FunctionName;
		/// <summary>Any object (the game passes anonymous ones); read as its JSON form.</summary>
		public object FunctionParameter;
		public bool GeneratePlayStreamEvent;
	}

	public class ExecuteCloudScriptResult
	{
		public object FunctionResult;
	}
}
