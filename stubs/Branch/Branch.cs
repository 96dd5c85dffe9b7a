// Stand-in for the Branch SDK (deep links and referral credits). A session starts with no referral;
// a short link is the link setting's base URL plus a code derived from the link's parameters (no
// outside call is made); credits are 0 unless a test adds some. Replies arrive on a later frame.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public static class Branch
{
	/// <summary>Link setting: the base of every short link.</summary>
	public static string linkBaseUrl = "https://link.example/";

	private static bool sessionStarted;
	private static int serverCredits;
	private static int loadedCredits;

	static Branch()
	{
		Reset();
		UnityEngine.Host.OnReset += Reset;
	}

	private static void Reset()
	{
		linkBaseUrl = "https://link.example/";
		sessionStarted = false;
		serverCredits = 0;
		loadedCredits = 0;
	}

	/// <summary>Test side: referral credits the player earned (installs through their links).</summary>
	public static void AddCredits(int count)
	{
		serverCredits += count;
	}

	/// <summary>Starts the session; answers the referral parameters (none) and no error.</summary>
	public static void initSession(Action<Dictionary<string, object>, string> callback)
	{
		UnityEngine.Host.NextFrame(() =>
		{
			sessionStarted = true;
			callback(new Dictionary<string, object>(), null);
		});
	}

	/// <summary>Answers (short link, null), or (null, error) before the session has started.</summary>
	public static void getShortURL(Dictionary<string, object> parameters, Action<string, string> callback)
	{
		string json = BranchThirdParty_MiniJSON.Json.Serialize(parameters ?? new Dictionary<string, object>());
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(json));
		string code = Convert.ToHexString(hash, 0, 5).ToLowerInvariant();
		bool started = sessionStarted;
		UnityEngine.Host.NextFrame(() =>
		{
			if (started)
			{
				callback(linkBaseUrl + code, null);
			}
			else
			{
				callback(null, "The Branch session has not started.");
			}
		});
	}

	/// <summary>Fetches the player's credits; answers whether they changed since the last load.</summary>
	public static void loadRewards(Action<bool, string> callback)
	{
		UnityEngine.Host.NextFrame(() =>
		{
			bool changed = loadedCredits != serverCredits;
			loadedCredits = serverCredits;
			callback(changed, null);
		});
	}

	/// <summary>The credits as of the last loadRewards.</summary>
	public static int getCredits()
	{
		return loadedCredits;
	}

	/// <summary>Spends up to count of the loaded credits.</summary>
	public static void redeemRewards(int count)
	{
		int spent = Math.Max(0, Math.Min(count, loadedCredits));
		loadedCredits -= spent;
		serverCredits -= spent;
	}
}
