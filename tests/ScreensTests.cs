using System;
using Core;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ScreensTests : GameTest
	{
		private static Core.Screen Screen(string name)
		{
			return Scene.Screen<Core.Screen>(name);
		}

		[Fact]
		public void NavigationKeepsTheStackAndShowsTheTopScreen()
		{
			Core.Screen a = Screen("A"), b = Screen("B"), c = Screen("C"), d = Screen("D");
			ScreenManager screens = Scene.ScreenManager(a, new[] { a, b, c, d });
			Host.RunFrame();
			Assert.Same(a, screens.CurrentScreen());
			Assert.True(a.gameObject.activeSelf);
			Assert.Throws<Exception>(() => screens.Pop());

			screens.Push(b);
			Assert.Throws<Exception>(() => screens.Push(c));
			Host.RunUntil(() => !screens.IsTransitioning());
			screens.Push(c);
			Host.RunUntil(() => !screens.IsTransitioning());
			Assert.Same(c, screens.CurrentScreen());
			Assert.False(b.gameObject.activeSelf);
			Assert.True(c.gameObject.activeSelf);

			screens.ReplaceWith(d);
			Host.RunUntil(() => !screens.IsTransitioning());
			Assert.Same(d, screens.CurrentScreen());
			Assert.False(screens.IsInStack(c));
			Assert.True(screens.IsInStack(b));

			screens.PopTo(a);
			Host.RunUntil(() => !screens.IsTransitioning());
			Assert.Same(a, screens.CurrentScreen());
			Assert.False(screens.HasPreviousScreens());
			Assert.True(a.gameObject.activeSelf);
			Assert.False(d.gameObject.activeSelf);
		}

		[Fact]
		public void AlertShowsItsTextAndCallsBackWhenClosed()
		{
			Core.Screen a = Screen("A");
			Scene.ScreenManager(a, new[] { a });
			Popup popup = Scene.Popup();
			Host.RunFrames(2);
			PopupView view = Scene.Get<PopupView>(popup, "defaultView");
			Assert.False(popup.IsShowing());

			bool closed = false;
			popup.Alert(Popup.Type.Alert1, "Login failed", "Please try again.", () => closed = true);
			Host.RunSeconds(1);
			Assert.True(popup.IsShowing());
			Assert.Equal("LOGIN FAILED", Scene.Get<UnityEngine.UI.Text>(view, "title").text);
			Assert.Equal("Please try again.", Scene.Get<UnityEngine.UI.Text>(view, "message").text);
			Assert.False(Scene.Get<GameObject>(view, "inputBlocker").activeSelf);

			view.CloseTapped();
			Host.RunSeconds(1);
			Assert.False(popup.IsShowing());
			Assert.True(closed);
		}
	}
}
