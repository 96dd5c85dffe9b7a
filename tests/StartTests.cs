using System;
using System.Reflection;
using Core;
using Models;
using UnityEngine;
using Views;
using Xunit;

namespace Game.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void FreshDeviceShowsSignInOptionsAndAStoredGuestResumes()
		{
			StartGame();
			Assert.IsType<SignInOptions>(Current);

			((SignInOptions)Current).PlayAsGuest();
			Settle();
			Assert.IsType<MainMenu>(Current);

			RestartGame();
			Assert.IsType<MainMenu>(Current);
			Assert.True(User.Instance.IsPlayingAsGuest());
		}

		[Fact]
		public void EveryRegionalPhraseFileLoadsAndBuildsTheMissions()
		{
			StartGame();
			MethodInfo fileNameFor = typeof(Phrases).GetMethod("FileNameFor", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (string region in new[] { "US", "CA", "AT", "AU", "CN", "DE", "ES", "FR", "GB", "ID", "IE", "IL", "IN", "IT", "JP", "MX", "MY", "NG", "NL", "PH", "PK", "PL", "SE", "SG", "ZA", "BR" })
			{
				string name = (string)fileNameFor.Invoke(Phrases.Instance, new object[] { region });
				Phrases.Instance.LoadFrom(CSV.FromFile(name, 5, 1, '\t'));
				Assert.Equal(100, Phrases.Instance.FirstPhrasesCount());
				MissionBuilder.Instance.Build();
				Assert.True(Missions.Instance.HasCurrentMission(), name);
			}
		}

		[Fact]
		public void MalformedTableRowsAreRefused()
		{
			StartGame();
			Exception band = Assert.Throws<Exception>(() => Difficulties.Instance.LoadFrom(new CSV("Difficulty\tLength\tBlanks\n1\tabout 5\t2", 3, 1, '\t')));
			Assert.Equal("Unexpected format.", band.Message);
			Assert.Throws<FormatException>(() => ScoringParameters.Instance.LoadFrom(new CSV("Letters\tPoints\n1 to 5\t10\n6+\t5", 2, 1, '\t')));
		}
	}
}
