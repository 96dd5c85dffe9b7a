// Stand-in for VoxelBusters NativePlugins (device features): game services (leaderboards and
// achievements). The player is not signed in unless a test signs them in; every score and
// achievement report is recorded, and answers on a later frame.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
	public enum eLeaderboardTimeScope
	{
		ALL_TIME
	}

	public class LocalUser
	{
		/// <summary>False: the player is not signed in to game services. A test may set it.</summary>
		public bool IsAuthenticated { get; set; }

		public void Authenticate(Action<bool, string> callback)
		{
			UnityEngine.Host.NextFrame(() => callback(IsAuthenticated, IsAuthenticated ? null : GameServices.NotSignedIn));
		}
	}

	public class GameServices
	{
		internal const string NotSignedIn = "The player is not signed in to game services.";

		public readonly LocalUser LocalUser = new LocalUser();

		/// <summary>Test side: every score and achievement report, signed in or not.</summary>
		public readonly List<(string Id, long Score)> ReportedScores = new List<(string Id, long Score)>();
		public readonly List<(string Id, double Progress)> ReportedProgress = new List<(string Id, double Progress)>();

		public bool IsAvailable()
		{
			return true;
		}

		public void ReportScoreWithGlobalID(string id, long score, Action<bool, string> callback)
		{
			ReportedScores.Add((id, score));
			Answer(callback);
		}

		public void ReportProgressWithGlobalID(string id, double progress, Action<bool, string> callback)
		{
			ReportedProgress.Add((id, progress));
			Answer(callback);
		}

		public void ShowLeaderboardUIWithID(string id, eLeaderboardTimeScope timeScope, Action<string> callback)
		{
			UnityEngine.Host.NextFrame(() => callback(LocalUser.IsAuthenticated ? null : NotSignedIn));
		}

		public void ShowAchievementsUI(Action<string> callback)
		{
			UnityEngine.Host.NextFrame(() => callback(LocalUser.IsAuthenticated ? null : NotSignedIn));
		}

		private void Answer(Action<bool, string> callback)
		{
			bool signedIn = LocalUser.IsAuthenticated;
			UnityEngine.Host.NextFrame(() => callback(signedIn, signedIn ? null : NotSignedIn));
		}
	}
}
