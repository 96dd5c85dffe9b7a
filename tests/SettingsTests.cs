/*
 * Exercises a guest's settings screen: the sound, notification and full-phrase switches and how
 * they return after a restart, the tutorial replay, Escape and the header's back button, and the
 * support mail. It also covers the download of five game-variable tables from spreadsheet tabs
 * served by the fake web host. A failed or unparseable tab leaves every table at its bundled
 * defaults.
 */
using System;
using System.IO;
using Core;
using Example;
using Models;
using UnityEngine;
using UnityEngine.UI.Extensions;
using Views;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Game.Tests
{
	public class SettingsTests : GameTest
	{
		/// <summary>
		/// The variables path ends at "gid=" so that each of the four variable tabs can append its
		/// own id.
		/// </summary>
		private const string phrasesTab = "spreadsheets/d/YOUR_PHRASES_DOC_ID/export?format=tsv&gid=0";
		private const string variablesTab = "spreadsheets/d/YOUR_GAME_VARIABLES_DOC_ID/export?format=tsv&gid=";

		private static CustomToggle Toggle(Views.Settings settings, string name)
		{
			return Scene.Get<CustomToggle>(settings, name);
		}

		/// <summary>
		/// A guest opens the settings from the main menu, whose switches call the screen's handlers
		/// as the scene joins them.
		/// </summary>
		private Views.Settings OpenSettings()
		{
			// After a restart the stored login can land straight on the main menu, so the guest
			// route is taken only from the sign-in options.
			if (!(Current is MainMenu))
			{
				((SignInOptions)Current).PlayAsGuest();
				Settle();
			}
			// Hides any popup the login raised before the menu's Settings handler is called.
			Popup.Instance.Hide();
			Views.Settings settings = Scene.Find<Views.Settings>();
			((MainMenu)Current).Settings();
			Settle();
			Assert.Same(settings, Current);
			return settings;
		}

		[Fact]
		public void SettingsSwitchesApplyAndComeBackOnTheNextRunAndTheTutorialReplays()
		{
			StartGame();
			Views.Settings settings = OpenSettings();
			// Each handler flips its switch once from its starting state: sound goes off, while
			// notifications and full phrases go on.
			settings.SetSoundButton();
			settings.SetNotificationsButton();
			settings.SetTypeFullPhrasesButton();
			Settle();
			Assert.Equal(0f, AudioListener.volume);
			Assert.True(NPBinding.NotificationService.IsEnabled);

			settings.Tutorial();
			Settle();
			Tutorial tutorial = Assert.IsType<Tutorial>(Current);
			Assert.False(Shown(tutorial, "playButton"));
			HorizontalScrollSnap pages = Scene.Get<HorizontalScrollSnap>(tutorial, "scrollSnap");
			// Four taps move from the first page to the fifth, at index 4. The fifth tap, on the
			// last page, leaves the tutorial and returns to Settings.
			for (int i = 1; i < 5; i++)
			{
				pages.Click();
			}
			Assert.Equal(4, pages.CurrentScreen());
			pages.Click();
			Settle();
			Assert.Same(settings, Current);

			// A new run's engine starts at full volume; the login applies the stored settings.
			RestartGame();
			Assert.Equal(0f, AudioListener.volume);
			settings = OpenSettings();
			Assert.False(Toggle(settings, "sound").isOn);
			Assert.True(Toggle(settings, "notifications").isOn);
			Assert.True(Toggle(settings, "typeFullPhrases").isOn);
			// Registration happened only once, in the first run, although notifications are still
			// on after the restart.
			Assert.Equal(1, NPBinding.NotificationService.RegisterCount);
		}

		/// <summary>
		/// Escape on a pushed screen leaves it, as the header's back button does; the main menu
		/// has nowhere to go back to.
		/// </summary>
		[Fact]
		public void EscapeAndTheBackButtonLeaveThePushedScreensButNotTheMainMenu()
		{
			StartGame();
			Views.Settings settings = OpenSettings();
			settings.Tutorial();
			Settle();
			Assert.IsType<Tutorial>(Current);
			Escape();
			Assert.Same(settings, Current);
			Header header = settings.GetComponentInChildren<Header>();
			// The back button shows on a pushed screen and is hidden on the main menu, where
			// Escape also does nothing.
			Assert.True(Shown(header, "back"));
			Tap(header.GoBack);
			MainMenu menu = Assert.IsType<MainMenu>(Current);
			Assert.False(Shown(menu.GetComponentInChildren<Header>(), "back"));
			Escape();
			Assert.Same(menu, Current);
			menu.Stats();
			Settle();
			Assert.IsType<Stats>(Current);
			// The stats screen is dismissed first, so the following Escape finds the main menu
			// with nowhere to go back to.
			Dismiss();
			Escape();
			Assert.Same(menu, Current);
		}

		private void Escape()
		{
			Tap(() => Input.PressKey(KeyCode.Escape));
		}

		[Fact]
		public void DeniedNotificationsAskForThePhoneSettingsAndTheSwitchStaysOff()
		{
			// The fake notification service denies registration from the start of this run.
			NPBinding.NotificationService.Allowed = false;
			StartGame();
			Views.Settings settings = OpenSettings();
			CustomToggle notifications = Toggle(settings, "notifications");

			// The first switch registers; the device denies, so the switch goes back off.
			settings.SetNotificationsButton();
			Settle();
			Assert.Equal(1, NPBinding.NotificationService.RegisterCount);
			Assert.False(notifications.isOn);
			Assert.Null(PopupText);

			// A second press after a denial does not register again; it asks the player to enable
			// notifications in the phone's settings.
			settings.SetNotificationsButton();
			Settle();
			Assert.StartsWith("Please enable notifications for", PopupText);
			Assert.False(notifications.isOn);
			Assert.Equal(1, NPBinding.NotificationService.RegisterCount);

			// Allowed later in the phone's settings: the switch follows.
			NPBinding.NotificationService.Allowed = true;
			// One frame is enough for the screen to see the new permission and turn the switch on.
			Host.RunFrame();
			Assert.True(notifications.isOn);
		}

		[Fact]
		public void ContactSupportOpensAMailWithThePlayersDetailsOrShowsTheAddress()
		{
			StartGame();
			Views.Settings settings = OpenSettings();
			settings.ContactSupportButton();
			Settle();
			Assert.Equal("What would you like to do?", PopupText);
			Tap(ShownPopup.Button1Tapped);
			// Button 1 of the support choice opens the mail composer, and exactly one share sheet
			// is recorded.
			MailShareComposer mail = Assert.IsType<MailShareComposer>(Assert.Single(NPBinding.Sharing.Shown));
			Assert.Equal(new[] { "support@wordpuzzle.example" }, mail.ToRecipients);
			Assert.Equal("Contact Support", mail.Subject);
			// The body starts with three empty lines for the player's own text, then one line per
			// detail. A guest's user ID is "Guest", and both connections read "No".
			Assert.Equal("\n\n\nUser ID: Guest\nVersion: " + Application.version + "\nPhone: " + SystemInfo.deviceModel + " / " + SystemInfo.operatingSystem
				+ "\nConnected to Facebook: No\nConnected to Game Services: No\n", mail.Body);

			// With mail unavailable, no second composer opens and the address is shown in a popup
			// instead.
			NPBinding.Sharing.MailServiceAvailable = false;
			settings.ContactSupportButton();
			Settle();
			Tap(ShownPopup.Button1Tapped);
			Assert.Equal("Mail server unavailable.  Email <b>support@wordpuzzle.example</b>.", PopupText);
			Assert.Single(NPBinding.Sharing.Shown);
		}

		private static string Bundled(string name)
		{
			// Reads a table from the Resources folder beside the test assembly, so each served tab
			// differs from the defaults by exactly one value.
			return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".txt"));
		}

		/// <summary>
		/// Serves the five tabs: the bundled tables, each with one value changed.
		/// </summary>
		private void PutTabs(string scoring = null)
		{
			// Each Replace changes one value that AssertTables reads: a phrase name, level 1's
			// stage count (3 to 4, with a fourth entry in its list), stage 1's seconds per letter,
			// the points for lengths 1-8, and the blanks for difficulty 1 at lengths 4-6.
			web.Put(phrasesTab, Bundled("Phrases-Default").Replace("\tToy Story\t", "\tMonsters Inc\t"));
			web.Put(variablesTab + "0", Bundled("LevelCrunchParameters").Replace("Level 1\t\t600,900,1200\t1-5\t3\t1,2,3", "Level 1\t\t600,900,1200\t1-5\t4\t1,2,3,3"));
			web.Put(variablesTab + "533643754", Bundled("TimeCrunchParameters").Replace("Stage 1\t1\t", "Stage 1\t2\t"));
			// A scoring text passed in replaces the bundled scoring table, so a test can serve a
			// malformed one.
			web.Put(variablesTab + "1149496374", scoring ?? Bundled("ScoringParameters").Replace("1-8\t60", "1-8\t70"));
			web.Put(variablesTab + "1818973864", Bundled("Difficulties").Replace("1\t4-6\t1", "1\t4-6\t2"));
		}

		/// <summary>
		/// Runs one download; answers "loaded" or "failed" (each callback counted).
		/// </summary>
		private string Download()
		{
			int loaded = 0, failed = 0;
			new GameVariablesLoader().Load(() => loaded++, () => failed++);
			// Waits up to 600 frames for either callback, then runs ten more frames so a late
			// second callback would be counted. Exactly one callback must have fired.
			Host.RunUntil(() => loaded + failed > 0, 600);
			Host.RunFrames(10);
			Assert.Equal(1, loaded + failed);
			return loaded == 1 ? "loaded" : "failed";
		}

		private static void AssertTables(bool downloaded)
		{
			// Each line reads one edited value. For example, the points per letter for a
			// five-letter phrase come from the "1-8" row: 60 by default and 70 after the download.
			Assert.Equal(downloaded, Phrases.Instance.Exists("Monsters Inc"));
			Assert.Equal(!downloaded, Phrases.Instance.Exists("Toy Story"));
			Assert.Equal(downloaded ? 4 : 3, LevelCrunchParameters.Instance.StagesForLevel(1));
			Assert.Equal(downloaded ? 2f : 1f, TimeCrunchParameters.Instance.SecondsPerLetter(1));
			Assert.Equal(downloaded ? 70 : 60, ScoringParameters.Instance.PointsPerLetterSolvedForPhraseLength(5));
			Assert.Equal(downloaded ? 2 : 1, Difficulties.Instance.LettersLeftBlankFor(1, 5));
		}

		[Fact]
		public void GameVariablesDownloadReplacesAllFiveTables()
		{
			StartGame();
			AssertTables(false);
			PutTabs();
			Assert.Equal("loaded", Download());
			AssertTables(true);
			// Each of the five tabs is requested once.
			Assert.Equal(5, web.Requests.FindAll(r => r.Path.StartsWith("/spreadsheets/d/")).Count);
		}

		[Fact]
		public void TimeCrunchTablesReadDotDecimalsOnAGermanDeviceAndEndAboveANoteRow()
		{
			OnAGermanDevice(() =>
			{
				StartGame();
				// The bundled 0.95 must be read with a dot as the decimal mark, even on a device
				// whose culture writes a comma.
				Assert.Equal(0.95f, TimeCrunchParameters.Instance.SecondsPerLetter(2));
				PutTabs();
				// The tab's last stage serves every later stage; a note sits below the table.
				web.Put(variablesTab + "533643754", "Stage\tSeconds\tDifficulty\tNumber\nStage 1\t1\t1-4\t2\nStage 2+\t0.9\t1-5\t3\n\tLater stages as stage 2");
				Assert.Equal("loaded", Download());
				// Stage 3 has no row of its own and takes stage 2's 0.9.
				Assert.Equal(0.9f, TimeCrunchParameters.Instance.SecondsPerLetter(3));
			});
		}

		[Fact]
		public void AFailedOrMalformedTabPutsEveryTableBackToItsDefaults()
		{
			StartGame();
			PutTabs();
			Assert.Equal("loaded", Download());

			// A server error on the phrases tab fails the whole download and also drops the values
			// loaded by the previous download.
			web.Fail("spreadsheets/d/YOUR_PHRASES_DOC_ID", 500, "Server error");
			Assert.Equal("failed", Download());
			AssertTables(false);

			// The scoring table does not parse, after the tables before it were read.
			web.Fail("spreadsheets/d/YOUR_PHRASES_DOC_ID", 0, null);
			PutTabs("Letters\tPoints\n1 to 5\t10\n6+\t5");
			Assert.Equal("failed", Download());
			AssertTables(false);
		}
	}
}
