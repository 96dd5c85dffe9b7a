using System;
using System.Globalization;
using System.IO;
using Core;
using Example;
using Stubs.Web;
using UnityEngine;
using UnityEngine.UI;
using Views;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Each test starts on a fresh engine with an empty device (its own PlayerPrefs folder) and a
	/// loopback web server for the game's downloads and uploads.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		protected readonly LoopbackServer web = new LoopbackServer();
		protected ScreenManager screens;

		protected GameTest()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
			Host.Reset();
		}

		/// <summary>
		/// Builds the game's scene as the example does and runs frames until the start has settled.
		/// </summary>
		protected ScreenManager StartGame()
		{
			screens = Scene.Game(web.BaseUrl);
			Settle(60);
			return screens;
		}

		/// <summary>
		/// The game quits and starts again on the same device.
		/// </summary>
		protected ScreenManager RestartGame()
		{
			PlayerPrefs.Save();
			Host.Restart();
			return StartGame();
		}

		/// <summary>
		/// Runs frames until no screen change is under way, then the given number more.
		/// </summary>
		protected void Settle(int frames = 30)
		{
			Host.RunUntil(() => screens == null || !screens.IsTransitioning());
			Host.RunFrames(frames);
		}

		protected Core.Screen Current
		{
			get { return screens.CurrentScreen(); }
		}

		/// <summary>
		/// The popup's title and message as the player reads them, or null when none shows.
		/// </summary>
		protected string PopupText
		{
			get { return Example.Program.Watcher.PopupText(); }
		}

		/// <summary>
		/// The popup view showing, or shown last, whose buttons a test taps.
		/// </summary>
		protected static PopupView ShownPopup
		{
			get { return Scene.Get<PopupView>(Popup.Instance, "currentView"); }
		}

		/// <summary>
		/// A tap, then the popup and screen animations it starts.
		/// </summary>
		protected void Tap(Action tap)
		{
			tap();
			Host.RunSeconds(1);
			Settle();
		}

		/// <summary>
		/// Closes the popups that show, one after another.
		/// </summary>
		protected void Dismiss()
		{
			for (int i = 0; i < 5 && PopupText != null; i++)
			{
				Tap(ShownPopup.CloseTapped);
			}
		}

		/// <summary>
		/// From a fresh start, as a guest.
		/// </summary>
		protected void PlayAsGuest()
		{
			StartGame();
			((SignInOptions)Current).PlayAsGuest();
			Settle();
		}

		/// <summary>
		/// From the sign-in options, through the sign-in screen.
		/// </summary>
		protected void SignIn(string username, string password)
		{
			((SignInOptions)Current).SignIn();
			Settle();
			Scene.Get<InputField>(Current, "username").text = username;
			Scene.Get<InputField>(Current, "password").text = password;
			((Views.SignIn)Current).SignInWithUsernameAndPassword();
			Settle();
		}

		/// <summary>
		/// Runs the action on a device whose decimal separator is a comma (de-DE).
		/// </summary>
		protected static void OnAGermanDevice(Action action)
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				action();
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		protected static string Text(object view, string field)
		{
			return Scene.Get<Text>(view, field).text;
		}

		protected static bool Shown(object view, string field)
		{
			return Scene.Get<GameObject>(view, field).activeSelf;
		}

		public void Dispose()
		{
			Host.Reset();
			web.Dispose();
			if (Directory.Exists(dataPath))
			{
				Directory.Delete(dataPath, true);
			}
		}
	}
}
