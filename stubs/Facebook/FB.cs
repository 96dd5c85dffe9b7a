// Stand-in for Facebook.Unity (the Facebook sign-in service). One local user: a login gives an
// access token for that user and FB.API("/me...") answers that user's profile fields. A test may
// change the user or make the next login cancelled. Replies arrive on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	internal class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public AccessToken AccessToken { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		internal AccessToken(string tokenString)
		{
			TokenString = tokenString;
		}
	}

	/// <summary>Test side: the person signed in to Facebook on this device.</summary>
	public class FacebookUser
	{
		public string Id = "100000000000001";
		public string Name = "Sam Tester";
		public string Email = "sam.tester@mail.example";

		/// <summary>The access token a login gives for this user.</summary>
		public string TokenString
		{
			get { return "fbtoken-" + Id; }
		}
	}

	public static class FB
	{
		/// <summary>Test side: the local user, and whether the next login is cancelled by the player.</summary>
		public static FacebookUser LocalUser;
		public static bool CancelNextLogin;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		static FB()
		{
			Reset();
			UnityEngine.Host.OnReset += Reset;
		}

		private static void Reset()
		{
			LocalUser = new FacebookUser();
			CancelNextLogin = false;
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			UnityEngine.Host.NextFrame(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null)
				{
					onInitComplete();
				}
			});
		}

		public static void ActivateApp()
		{
			UnityEngine.Debug.Log("Facebook: app activated");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			bool cancel = CancelNextLogin;
			CancelNextLogin = false;
			UnityEngine.Host.NextFrame(() =>
			{
				Result result = new Result();
				if (!IsInitialized)
				{
					result.Error = "Facebook is not initialized: call FB.Init first.";
				}
				else if (cancel)
				{
					result.Cancelled = true;
				}
				else
				{
					AccessToken.CurrentAccessToken = new AccessToken(LocalUser.TokenString);
					result.AccessToken = AccessToken.CurrentAccessToken;
				}
				if (callback != null)
				{
					callback(result);
				}
			});
		}

		/// <summary>Answers "/me" (fields from "?fields=a,b" or a "fields" entry) with the local user's profile.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			UnityEngine.Host.NextFrame(() =>
			{
				Result result = new Result();
				string[] parts = query.Split('?');
				string fields = "id,name";
				if (parts.Length > 1)
				{
					foreach (string pair in parts[1].Split('&').Where(p => p.StartsWith("fields=")))
					{
						fields = Uri.UnescapeDataString(pair.Substring("fields=".Length));
					}
				}
				if (formData != null && formData.ContainsKey("fields"))
				{
					fields = formData["fields"];
				}
				if (!IsLoggedIn)
				{
					result.Error = "An active access token must be used to query information about the current user.";
				}
				else if (parts[0].Trim('/') != "me")
				{
					result.Error = "Unsupported request: " + parts[0];
				}
				result.ResultDictionary = result.Error != null
					? new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", result.Error } } } }
					: Profile(fields.Split(','));
				if (callback != null)
				{
					callback(result);
				}
			});
		}

		/// <summary>The id, and each asked field the user has; fields the user has not shared are left out.</summary>
		private static IDictionary<string, object> Profile(string[] fields)
		{
			string[] names = (LocalUser.Name ?? string.Empty).Split(' ', 2);
			Dictionary<string, object> known = new Dictionary<string, object>
			{
				{ "id", LocalUser.Id },
				{ "name", LocalUser.Name },
				{ "first_name", names[0] },
				{ "last_name", names.Length > 1 ? names[1] : null },
				{ "email", LocalUser.Email },
			};
			Dictionary<string, object> profile = new Dictionary<string, object> { { "id", LocalUser.Id } };
			foreach (string field in fields.Select(f => f.Trim()))
			{
				if (known.ContainsKey(field) && known[field] != null)
				{
					profile[field] = known[field];
				}
			}
			return profile;
		}
	}
}
