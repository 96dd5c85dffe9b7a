using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Each test starts on a fresh engine with an empty device (its own PlayerPrefs folder).
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

		protected GameTest()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
			Host.Reset();
		}

		public void Dispose()
		{
			Host.Reset();
			Directory.Delete(dataPath, true);
		}
	}
}
