// Stand-in for the PlayFab client SDK: settings, errors and the client calls the game makes. Each
// call is answered by the in-memory game server (PlayFabServer) on a later frame, as a network reply
// would arrive.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	public enum WebRequestType
	{
		HttpWebRequest
	}

	public static class PlayFabSettings
	{
		public static string TitleId;
		public static WebRequestType RequestType;
		public static int RequestTimeout;

		static PlayFabSettings()
		{
			Host.OnReset += () => { TitleId = null; RequestType = WebRequestType.HttpWebRequest; RequestTimeout = 0; };
		}
	}

	/// <summary>
	/// The members have no set values here, so casting one to int gives its position in this list
	/// and not the SDK's error number.
	/// </summary>
	public enum PlayFabErrorCode
	{
		InvalidParams,
		AccountNotFound,
		AccountBanned,
		InvalidUsernameOrPassword,
		InvalidSessionTicket,
		NotAuthenticated,
		InvalidEmailAddress,
		EmailAddressNotAvailable,
		InvalidUsername,
		InvalidPassword,
		UsernameNotAvailable,
		NameNotAvailable,
		AccountAlreadyLinked,
		ServiceUnavailable
	}

	/// <summary>
	/// Has no ErrorMessage field and no GenerateErrorReport, unlike the SDK's PlayFabError.
	/// </summary>
	public class PlayFabError
	{
		public int HttpCode;
		public PlayFabErrorCode Error;
		/// <summary>For InvalidParams: the field at fault to its human-readable problems.</summary>
		public Dictionary<string, List<string>> ErrorDetails;
	}

	public static class PlayFabClientAPI
	{
		/// <summary>True once a login or registration has succeeded (the client holds a session ticket).</summary>
		public static bool IsClientLoggedIn()
		{
			return PlayFabServer.Player != null;
		}

		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, false, player =>
			{
				// The access token itself serves as the Facebook user id, whereas PlayFab checks
				// the token with Facebook.
				string facebookId = PlayFabServer.Required(request.AccessToken, "AccessToken");
				PlayFabAccount account = PlayFabServer.Accounts.FirstOrDefault(a => a.FacebookId == facebookId);
				bool created = account == null;
				if (created && !request.CreateAccount)
				{
					throw PlayFabServer.Fail(PlayFabErrorCode.AccountNotFound, "No account is linked to this Facebook user");
				}
				account = account ?? PlayFabServer.CreateAccount(null, null, null, null, facebookId);
				PlayFabServer.LogIn(account);
				return new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created };
			});
		}

		public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, false, player =>
			{
				string username = PlayFabServer.Required(request.Username, "Username");
				string password = PlayFabServer.Required(request.Password, "Password");
				PlayFabAccount account = PlayFabServer.Existing(PlayFabServer.ByUsername(username));
				if (account.Password != password)
				{
					throw PlayFabServer.Fail(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
				}
				PlayFabServer.LogIn(account);
				return new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = false };
			});
		}

		public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, false, player =>
			{
				string username = string.IsNullOrEmpty(request.Username) ? null : request.Username;
				string email = string.IsNullOrEmpty(request.Email) ? null : request.Email;
				// Both when the request says so, else at least one ("-" passes the check).
				PlayFabServer.Required(request.RequireBothUsernameAndEmail || email == null ? username : "-", "Username");
				PlayFabServer.Required(request.RequireBothUsernameAndEmail || username == null ? email : "-", "Email");
				PlayFabServer.CheckNewLogin(null, username, email, request.Password);
				PlayFabServer.CheckDisplayName(null, request.DisplayName);
				PlayFabAccount account = PlayFabServer.CreateAccount(username, email, request.Password, request.DisplayName);
				PlayFabServer.LogIn(account);
				return new RegisterPlayFabUserResult { PlayFabId = account.PlayFabId, Username = account.Username };
			});
		}

		public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
			{
				PlayFabServer.Required(request.Username, "Username");
				PlayFabServer.Required(request.Email, "Email");
				PlayFabServer.CheckNewLogin(player, request.Username, request.Email, request.Password);
				player.Username = request.Username;
				player.Email = request.Email;
				player.Password = request.Password;
				return new AddUsernamePasswordResult { Username = player.Username };
			});
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
				new GetUserDataResult { Data = PlayFabServer.DataOf(PlayFabServer.AccountOrPlayer(request.PlayFabId, player), request.Keys) });
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
			{
				foreach (KeyValuePair<string, string> item in request.Data ?? new Dictionary<string, string>())
				{
					PlayFabServer.Store(player, item.Key, item.Value);
				}
				return new UpdateUserDataResult();
			});
		}

		public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player => new GetPlayerStatisticsResult
			{
				Statistics = player.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList()
			});
		}

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
			{
				foreach (StatisticUpdate update in request.Statistics ?? new List<StatisticUpdate>())
				{
					player.Statistics[PlayFabServer.Required(update.StatisticName, "StatisticName")] = update.Value;
				}
				return new UpdatePlayerStatisticsResult();
			});
		}

		public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, false, player =>
			{
				string email = PlayFabServer.Required(request.Email, "Email");
				PlayFabServer.CheckEmail(email);
				PlayFabAccount account = PlayFabServer.Existing(PlayFabServer.ByEmail(email));
				// Nothing is mailed: the address is only recorded in RecoveryEmailsSent, whereas
				// the SDK's call has PlayFab send a recovery email.
				PlayFabServer.RecoveryEmailsSent.Add(account.Email);
				return new SendAccountRecoveryEmailResult();
			});
		}

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
			{
				PlayFabServer.CheckDisplayName(player, PlayFabServer.Required(request.DisplayName, "DisplayName"));
				player.DisplayName = request.DisplayName;
				return new UpdateUserTitleDisplayNameResult();
			});
		}

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
			{
				// As in the Facebook login, the token is taken as the Facebook id without any
				// check.
				string facebookId = PlayFabServer.Required(request.AccessToken, "AccessToken");
				PlayFabAccount other = PlayFabServer.Accounts.FirstOrDefault(a => a != player && a.FacebookId == facebookId);
				if (other != null || (player.FacebookId != null && player.FacebookId != facebookId))
				{
					if (!request.ForceLink)
					{
						throw PlayFabServer.Fail(PlayFabErrorCode.AccountAlreadyLinked, "Account already linked to another Facebook user or player");
					}
					if (other != null)
					{
						other.FacebookId = null;
					}
				}
				player.FacebookId = facebookId;
				return new LinkFacebookAccountResult();
			});
		}

		public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
			{
				PlayFabAccount account = PlayFabServer.AccountOrPlayer(request.PlayFabId, player);
				GetPlayerCombinedInfoRequestParams wanted = request.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams();
				return new GetPlayerCombinedInfoResult
				{
					InfoResultPayload = new GetPlayerCombinedInfoResultPayload
					{
						AccountInfo = wanted.GetUserAccountInfo ? PlayFabServer.InfoOf(account) : null,
						UserData = wanted.GetUserData ? PlayFabServer.DataOf(account, null) : null
					}
				};
			});
		}

		/// <summary>By PlayFabId, else Username, else Email, else the signed-in player.</summary>
		public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
			{
				PlayFabAccount account = !string.IsNullOrEmpty(request.PlayFabId) ? PlayFabServer.ById(request.PlayFabId)
					: !string.IsNullOrEmpty(request.Username) ? PlayFabServer.ByUsername(request.Username)
					: !string.IsNullOrEmpty(request.Email) ? PlayFabServer.ByEmail(request.Email) : player;
				return new GetAccountInfoResult { AccountInfo = PlayFabServer.InfoOf(PlayFabServer.Existing(account)) };
			});
		}

		/// <summary>The player and their friends, highest value first; a player without the statistic counts 0.</summary>
		public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
			{
				string name = PlayFabServer.Required(request.StatisticName, "StatisticName");
				List<PlayFabAccount> players = PlayFabServer.FriendsOf(player, request.IncludeFacebookFriends);
				players.Insert(0, player);
				List<PlayerLeaderboardEntry> board = players
					.Select(a => new PlayerLeaderboardEntry { PlayFabId = a.PlayFabId, DisplayName = a.DisplayName, StatValue = a.Statistics.GetValueOrDefault(name) })
					.OrderByDescending(e => e.StatValue)
					.ToList();
				return new GetLeaderboardResult
				{
					Leaderboard = board.Skip(Math.Max(0, request.StartPosition)).Take(Math.Min(100, request.MaxResultsCount ?? 100)).ToList()
				};
			});
		}

		public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
			{
				PlayFabAccount friend = PlayFabServer.Existing(PlayFabServer.ById(PlayFabServer.Required(request.FriendPlayFabId, "FriendPlayFabId")));
				if (friend == player || player.Friends.Contains(friend.PlayFabId))
				{
					throw PlayFabServer.Fail(PlayFabErrorCode.InvalidParams, friend == player ? "You cannot add yourself as a friend." : "Already friends.", "FriendPlayFabId");
				}
				player.Friends.Add(friend.PlayFabId);
				return new AddFriendResult();
			});
		}

		public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
			{
				if (!player.Friends.Remove(PlayFabServer.Required(request.FriendPlayFabId, "FriendPlayFabId")))
				{
					throw PlayFabServer.Fail(PlayFabErrorCode.InvalidParams, "Not friends.", "FriendPlayFabId");
				}
				return new RemoveFriendResult();
			});
		}

		public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabServer.Send(resultCallback, errorCallback, true, player => new GetFriendsListResult
			{
				Friends = PlayFabServer.FriendsOf(player, request.IncludeFacebookFriends).Select(f => new FriendInfo
				{
					FriendPlayFabId = f.PlayFabId,
					Username = f.Username,
					FacebookInfo = player.FacebookFriends.Contains(f.FacebookId) ? PlayFabServer.FacebookInfoOf(f) : null
				}).ToList()
			});
		}

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// The function runs in process through RunCloudFunction, not as Cloud Script on
			// PlayFab's servers.
			PlayFabServer.Send(resultCallback, errorCallback, true, player =>
				new ExecuteCloudScriptResult { FunctionResult = PlayFabServer.RunCloudFunction(player, request.FunctionName, request.FunctionParameter) });
		}
	}
}
