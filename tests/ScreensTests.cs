/*
 * Drives the screen stack through push, replace, pop-to and pop, checking the current screen and
 * which game objects stay active, then checks an alert's title, text and close callback.
 */
using System;
using Core;
using Example;
using UnityEngine;
using Views;
using Xunit;

namespace Game.Tests
{
	public class ScreensTests : GameTest
	{
		[Fact]
		public void NavigationKeepsTheStackAndShowsTheTopScreen()
		{
			StartGame();
			Core.Screen a = Current, b = Scene.Find<SignIn>(), c = Scene.Find<PasswordRecovery>(), d = Scene.Find<SignUpWithEmail>();
			// With only the starting screen on the stack, popping throws.
			Assert.Throws<Exception>(() => screens.Pop());

			screens.Push(b);
			// Pushing while the last push is still transitioning throws; after Settle the same
			// push works.
			Assert.Throws<Exception>(() => screens.Push(c));
			Settle();
			screens.Push(c);
			Settle();
			Assert.Same(c, Current);
			Assert.False(b.gameObject.activeSelf);
			Assert.True(c.gameObject.activeSelf);

			screens.ReplaceWith(d);
			Settle();
			Assert.Same(d, Current);
			Assert.False(screens.IsInStack(c));
			Assert.True(screens.IsInStack(b));

			screens.PopTo(a);
			Settle();
			Assert.Same(a, Current);
			Assert.False(screens.HasPreviousScreens());
			Assert.True(a.gameObject.activeSelf);
			Assert.False(d.gameObject.activeSelf);

			// Popping to null empties the stack and hides even the bottom screen, yet a later push
			// still works.
			screens.PopTo(null);
			Assert.False(screens.HasCurrentScreen());
			Assert.False(a.gameObject.activeSelf);
			screens.Push(b);
			Settle();
			Assert.Same(b, Current);
		}

		[Fact]
		public void AlertShowsItsTextAndCallsBackWhenClosed()
		{
			StartGame();
			bool closed = false;
			Popup.Instance.Alert(Popup.Type.Alert1, "Login failed", "Please try again.", () => closed = true);
			Host.RunSeconds(1);
			// The title is upper-cased and joined to the text with " | ".
			Assert.Equal("LOGIN FAILED | Please try again.", PopupText);
			Assert.False(Shown(ShownPopup, "inputBlocker"));

			Tap(ShownPopup.CloseTapped);
			Assert.Null(PopupText);
			Assert.True(closed);
		}
	}
}
