/*
 * Checks that a fresh device opens on the sign-in options and that a difficulties row with a
 * non-numeric length is refused with an error.
 */
using System;
using Core;
using Models;
using Views;
using Xunit;

namespace Game.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void FreshDeviceShowsSignInOptions()
		{
			StartGame();
			Assert.IsType<SignInOptions>(Current);
		}

		[Fact]
		public void MalformedTableRowsAreRefused()
		{
			StartGame();
			Exception band = Assert.Throws<Exception>(() => Difficulties.Instance.LoadFrom(new CSV("Difficulty\tLength\tBlanks\n1\tabout 5\t2", 3, 1, '\t')));
			Assert.Equal("Unexpected format.", band.Message);
		}
	}
}
