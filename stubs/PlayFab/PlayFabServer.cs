// Stand-in for the game's backend: an in-memory game server behind the PlayFab client calls. It
// keeps accounts (username, email, password, display name, Facebook user), their user data,
// statistics and friends, the signed-in player, and runs the two cloud functions the game calls.
// Tests drive and read it through the public members below; Host.Reset clears it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
	/// <summary>One player account on the server.</summary>
	public class PlayFabAccount
	{
		public string PlayFabId;
		public string Username;
		public string Email;
		public string Password;
		public string DisplayName;
		/// <summary>The linked Facebook user, or null. A Facebook user is known here by its access token.</summary>
		public string FacebookId;
		public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
		public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
		/// <summary>PlayFab ids this player has added as friends (one way, as AddFriend makes them).</summary>
		public readonly List<string> Friends = new List<string>();
		/// <summary>Facebook ids of this player's friends on Facebook (set by tests).</summary>
		public readonly List<string> FacebookFriends = new List<string>();
	}

	public static class PlayFabServer
	{
		/// <summary>The lives a player has before any are stored (the game's own default).</summary>
		public const int StartingLives = 3;

		/// <summary>Every call fails with ServiceUnavailable (HTTP 503), as with no connection.</summary>
		public static bool Unreachable;
		/// <summary>What getNews reports as "store-sale".</summary>
		public static bool StoreSale;
		/// <summary>The parameter of each getNews call, as sent.</summary>
		public static readonly List<JsonElement> NewsRequests = new List<JsonElement>();
		public static readonly List<PlayFabAccount> Accounts = new List<PlayFabAccount>();
		/// <summary>The address of each account recovery email sent, in order.</summary>
		public static readonly List<string> RecoveryEmailsSent = new List<string>();

		private static bool sessionExpired;
		private static long lastId;

		static PlayFabServer()
		{
			Host.OnReset += () =>
			{
				Unreachable = false;
				StoreSale = false;
				NewsRequests.Clear();
				Accounts.Clear();
				RecoveryEmailsSent.Clear();
				Player = null;
				sessionExpired = false;
				lastId = 0;
			};
			// The client's session ends with the game's process; the server keeps its accounts.
			Host.OnRestart += () =>
			{
				Player = null;
				sessionExpired = false;
			};
		}

		/// <summary>The signed-in player, or null.</summary>
		public static PlayFabAccount Player { get; private set; }

		/// <summary>The session ticket stops being valid: calls fail with InvalidSessionTicket until the next login.</summary>
		public static void ExpireSession()
		{
			sessionExpired = Player != null;
		}

		/// <summary>Adds an account directly (test setup); no checks.</summary>
		public static PlayFabAccount CreateAccount(string username, string email, string password, string displayName = null, string facebookId = null)
		{
			lastId++;
			PlayFabAccount account = new PlayFabAccount
			{
				PlayFabId = (0x5F3A000000000000L + lastId).ToString("X"),
				Username = username,
				Email = email,
				Password = password,
				DisplayName = displayName,
				FacebookId = facebookId
			};
			Accounts.Add(account);
			return account;
		}

		/// <summary>The account with this PlayFab id or username, or null.</summary>
		public static PlayFabAccount Find(string playFabIdOrUsername)
		{
			return ById(playFabIdOrUsername) ?? ByUsername(playFabIdOrUsername);
		}

		internal sealed class Refusal : Exception
		{
			public PlayFabError Error;
		}

		/// <summary>An error reply; with a field, the message is that field's ErrorDetails entry.</summary>
		internal static Exception Fail(PlayFabErrorCode code, string message, string field = null, int httpCode = 400)
		{
			PlayFabError error = new PlayFabError { HttpCode = httpCode, Error = code };
			if (field != null)
			{
				error.ErrorDetails = new Dictionary<string, List<string>> { { field, new List<string> { message } } };
			}
			return new Refusal { Error = error };
		}

		/// <summary>Does the work on the next frame, when the request reaches the server, and replies at once.</summary>
		internal static void Send<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin, Func<PlayFabAccount, T> work)
		{
			Host.NextFrame(() =>
			{
				T result;
				try
				{
					Exception refused = Unreachable ? Fail(PlayFabErrorCode.ServiceUnavailable, "Service unavailable", null, 503)
						: needsLogin && Player == null ? Fail(PlayFabErrorCode.NotAuthenticated, "Not signed in", null, 401)
						: needsLogin && sessionExpired ? Fail(PlayFabErrorCode.InvalidSessionTicket, "Session expired, please sign in again", null, 401)
						: null;
					if (refused != null)
					{
						throw refused;
					}
					result = work(Player);
				}
				catch (Refusal refusal)
				{
					errorCallback?.Invoke(refusal.Error);
					return;
				}
				resultCallback?.Invoke(result);
			});
		}

		internal static void LogIn(PlayFabAccount account)
		{
			Player = account;
			sessionExpired = false;
		}

		internal static string Required(string value, string field)
		{
			if (string.IsNullOrEmpty(value))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, field + " is required.", field);
			}
			return value;
		}

		internal static void CheckEmail(string email)
		{
			int at = email.IndexOf('@');
			if (at <= 0 || at == email.Length - 1 || email.Any(char.IsWhiteSpace))
			{
				throw Fail(PlayFabErrorCode.InvalidEmailAddress, "Invalid email address");
			}
		}

		/// <summary>Rules for a new username, email (either may be null) and password of an account (null: a new one).</summary>
		internal static void CheckNewLogin(PlayFabAccount account, string username, string email, string password)
		{
			if (username != null && (username.Length < 3 || username.Length > 20 || username.Any(char.IsWhiteSpace)))
			{
				throw Fail(PlayFabErrorCode.InvalidUsername, "Username must be 3 to 20 characters without spaces");
			}
			if (email != null)
			{
				CheckEmail(email);
			}
			Required(password, "Password");
			if (password.Length < 6 || password.Length > 100)
			{
				throw Fail(PlayFabErrorCode.InvalidPassword, "Password must be 6 to 100 characters");
			}
			if (username != null && Accounts.Any(a => a != account && Same(a.Username, username)))
			{
				throw Fail(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
			}
			if (email != null && Accounts.Any(a => a != account && Same(a.Email, email)))
			{
				throw Fail(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
			}
		}

		/// <summary>Rules for a display name (none given passes).</summary>
		internal static void CheckDisplayName(PlayFabAccount account, string name)
		{
			if (!string.IsNullOrEmpty(name) && (name.Length < 3 || name.Length > 25))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "Display name must be 3 to 25 characters.", "DisplayName");
			}
			if (!string.IsNullOrEmpty(name) && Accounts.Any(a => a != account && Same(a.DisplayName, name)))
			{
				throw Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
			}
		}

		private static bool Same(string a, string b)
		{
			return a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		internal static PlayFabAccount ById(string playFabId)
		{
			return Accounts.FirstOrDefault(a => a.PlayFabId == playFabId);
		}

		internal static PlayFabAccount ByUsername(string username)
		{
			return Accounts.FirstOrDefault(a => Same(a.Username, username));
		}

		internal static PlayFabAccount ByEmail(string email)
		{
			return Accounts.FirstOrDefault(a => Same(a.Email, email));
		}

		internal static PlayFabAccount Existing(PlayFabAccount account)
		{
			if (account == null)
			{
				throw Fail(PlayFabErrorCode.AccountNotFound, "Account not found");
			}
			return account;
		}

		/// <summary>The account with this id, or the signed-in player when none is given.</summary>
		internal static PlayFabAccount AccountOrPlayer(string playFabId, PlayFabAccount signedIn)
		{
			return string.IsNullOrEmpty(playFabId) ? signedIn : Existing(ById(playFabId));
		}

		internal static Dictionary<string, UserDataRecord> DataOf(PlayFabAccount account, List<string> keys)
		{
			return account.Data.Where(d => keys == null || keys.Contains(d.Key)).ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value });
		}

		/// <summary>Stores one user data value; null removes the key.</summary>
		internal static void Store(PlayFabAccount account, string key, string value)
		{
			if (value == null)
			{
				account.Data.Remove(key);
			}
			else
			{
				account.Data[key] = value;
			}
		}

		internal static UserFacebookInfo FacebookInfoOf(PlayFabAccount account)
		{
			return account.FacebookId == null ? null : new UserFacebookInfo { FacebookId = account.FacebookId };
		}

		internal static UserAccountInfo InfoOf(PlayFabAccount account)
		{
			return new UserAccountInfo { PlayFabId = account.PlayFabId, Username = account.Username, FacebookInfo = FacebookInfoOf(account) };
		}

		/// <summary>The players this one added; with Facebook, also the accounts of its Facebook friends.</summary>
		internal static List<PlayFabAccount> FriendsOf(PlayFabAccount account, bool facebook)
		{
			List<PlayFabAccount> friends = account.Friends.Select(ById).Where(f => f != null).ToList();
			if (facebook)
			{
				friends.AddRange(Accounts.Where(f => f != account && !friends.Contains(f) && f.FacebookId != null && account.FacebookFriends.Contains(f.FacebookId)));
			}
			return friends;
		}

		internal static object RunCloudFunction(PlayFabAccount account, string name, object parameter)
		{
			JsonObject result = new JsonObject();
			if (name == "getNews")
			{
				NewsRequests.Add(JsonSerializer.SerializeToElement(parameter));
				result["store-sale"] = StoreSale;
				return result;
			}
			if (name != "updateUserDataWithCommandsSinceV101")
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "No cloud function named " + name + ".", "FunctionName");
			}
			JsonElement data = default(JsonElement);
			JsonElement arguments = JsonSerializer.SerializeToElement(parameter);
			if (arguments.ValueKind == JsonValueKind.Object && arguments.TryGetProperty("data", out data) && data.ValueKind == JsonValueKind.String)
			{
				try
				{
					data = JsonDocument.Parse(data.GetString()).RootElement;
				}
				catch (JsonException)
				{
				}
			}
			if (data.ValueKind != JsonValueKind.Object)
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "data must be an object of keys and values.", "FunctionParameter");
			}
			// Plain keys are stored as they are; the "#add-lives" command adds to the stored lives.
			JsonElement command;
			int livesToAdd = 0;
			bool adding = data.TryGetProperty("#add-lives", out command);
			if (adding && !int.TryParse(Text(command), out livesToAdd))
			{
				throw Fail(PlayFabErrorCode.InvalidParams, "#add-lives must be a whole number.", "FunctionParameter");
			}
			foreach (JsonProperty item in data.EnumerateObject())
			{
				if (item.Name != "#add-lives")
				{
					Store(account, item.Name, Text(item.Value));
				}
			}
			if (adding)
			{
				int lives;
				if (!int.TryParse(account.Data.GetValueOrDefault("lives"), out lives))
				{
					lives = StartingLives;
				}
				lives += livesToAdd;
				account.Data["lives"] = lives.ToString();
				result["lives"] = lives;
			}
			return result;
		}

		private static string Text(JsonElement value)
		{
			return value.ValueKind == JsonValueKind.Null ? null : value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
		}
	}
}
