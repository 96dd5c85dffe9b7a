/*
 * Covers the Crunch Buddies screens: the friends leaderboard, searching for a user, adding and
 * unfriending behind confirmation popups, and the three-life reward for a first buddy. Each test
 * signs in as a backend account through SignInAsMe, then reaches the screens through Stats or by
 * pushing them directly. Rows read back from the list views are checked against the friend list
 * stored on that account. Dismiss follows each step that may raise a help or result popup, so the
 * next step starts from the screen itself.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Example;
using Models;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Views;
using Xunit;

namespace Game.Tests
{
	public class BuddiesTests : GameTest
	{
		/// <summary>
		/// The signed-in player's backend account, set by SignInAsMe. Tests change its friends
		/// directly as a change made elsewhere would.
		/// </summary>
		private PlayFabAccount me;

		/// <summary>
		/// The add/remove view held by the Crunch Buddies screen. Direct adds in the reward test go
		/// through it.
		/// </summary>
		private AddRemoveFriendView Friends
		{
			get { return Scene.Get<AddRemoveFriendView>(Scene.Find<CrunchBuddies>(), "addRemoveFriendView"); }
		}

		/// <summary>
		/// The player signs in with an account on the backend and lands on the main menu.
		/// </summary>
		private void SignInAsMe()
		{
			me = PlayFabServer.CreateAccount("me", "me@mail.example", "secret1", "Me");
			// These 200 CrunchPoints are what the player's own row shows as "Me 200 (you)".
			me.Statistics["CrunchPoints"] = 200;
			StartGame();
			SignIn("me", "secret1");
			Dismiss();
		}

		/// <summary>
		/// Stats, then its Crunch Buddies button.
		/// </summary>
		private CrunchBuddies OpenCrunchBuddies()
		{
			screens.Push(Scene.Find<Stats>());
			Settle();
			Dismiss();
			((Stats)Current).CrunchBuddies();
			Settle();
			return (CrunchBuddies)Current;
		}

		/// <summary>
		/// The rows the buddies list shows: name, value, and "(you)" on the player's own.
		/// </summary>
		private static List<BuddyInfoItemView> Rows(CrunchBuddies buddies)
		{
			// The list keeps inactive rows among its children. GetComponentsInChildren with true
			// finds them all, and only the rows active in the hierarchy are kept.
			return Scene.Get<BuddyInfoItems>(buddies, "list").GetComponentsInChildren<BuddyInfoItemView>(true).Where(row => row.gameObject.activeInHierarchy).ToList();
		}

		private static string Text(BuddyInfoItemView row)
		{
			// Builds, for example, "Ann 1,500" or "Me 200 (you)", with the value shown using a
			// thousands separator.
			return Text(row, "label") + " " + Text(row, "info") + (Shown(row, "you") ? " (you)" : string.Empty);
		}

		private void Search(SearchForBuddy search, string text)
		{
			Scene.Get<InputField>(search, "search").text = text;
			search.Search();
			Settle();
		}

		[Fact]
		public void CrunchBuddiesShowsTheFriendsLeaderboardKeptUntilDirtyAndRetriesAfterAFailure()
		{
			PlayFabAccount ann = PlayFabServer.CreateAccount("ann", "ann@mail.example", "pw", "Ann");
			ann.Statistics["CrunchPoints"] = 1500;
			SignInAsMe();
			me.Friends.Add(ann.PlayFabId);
			// Going unreachable before opening means the help popup still shows, but the board
			// fails, so Retry is shown in place of the list.
			PlayFabServer.Unreachable = true;
			CrunchBuddies buddies = OpenCrunchBuddies();
			Assert.Equal("ADD A BUDDY | Click the icon on the top right to add buddies. Get <b>3 free lives</b> for adding your first buddy!", PopupText);
			Dismiss();
			Assert.True(Shown(buddies, "retry"));
			Assert.False(Scene.Get<BuddyInfoItems>(buddies, "list").gameObject.activeSelf);

			PlayFabServer.Unreachable = false;
			buddies.Retry();
			Settle();
			Assert.False(Shown(buddies, "retry"));
			// Rows run highest CrunchPoints first, and the player's own row has its button
			// disabled.
			Assert.Equal(new[] { "Ann 1,500", "Me 200 (you)" }, Rows(buddies).Select(Text));
			Assert.False(Scene.Get<Button>(Rows(buddies)[1], "button").interactable);

			// Another tab and back: the board is cached until marked dirty.
			List<Button> tabs = Scene.Get<List<Button>>(buddies, "tabs");
			// Ann's points change only on the backend. Switching tabs reuses the cached 1,500
			// until SetDirty marks the board stale.
			ann.Statistics["CrunchPoints"] = 3000;
			buddies.Select(tabs[1]);
			Settle();
			buddies.Select(tabs[0]);
			Settle();
			Assert.Equal("Ann 1,500", Text(Rows(buddies)[0]));
			Leaderboards.Instance.SetDirty();
			buddies.Select(tabs[1]);
			buddies.Select(tabs[0]);
			Settle();
			// After SetDirty, leaving and returning to the first tab fetches the board again and
			// shows 3,000.
			Assert.Equal("Ann 3,000", Text(Rows(buddies)[0]));

			// The help shows once per player.
			screens.Pop();
			Settle();
			((Stats)Current).CrunchBuddies();
			Settle();
			// No help popup appears on the second visit.
			Assert.Null(PopupText);
		}

		[Fact]
		public void AFoundUserIsAddedAfterConfirmingAndUnfriendedFromTheList()
		{
			PlayFabAccount ann = PlayFabServer.CreateAccount("ann", "ann@mail.example", "pw", "Ann");
			SignInAsMe();
			CrunchBuddies buddies = OpenCrunchBuddies();
			Dismiss();
			buddies.Manage();
			Settle();
			((ManageBuddies)Current).SearchForBuddy();
			Settle();
			SearchForBuddy search = (SearchForBuddy)Current;
			// The username finds ann, who is not yet a friend, so the item offers Add.
			Search(search, "ann");
			AddBuddyItemView item = Scene.Get<AddBuddyItemView>(search, "item");
			Assert.True(item.gameObject.activeSelf);
			Assert.Equal("ann", Text(item, "usernameLabel"));
			Assert.True(Shown(item, "addButton"));

			// Adding asks for confirmation first. Button1 confirms, the friend is stored on the
			// backend, and the item then offers Remove.
			Friends.AddOrRemove(item);
			Settle();
			Assert.Equal("ADD USER | Are you sure you want to add '<b>ann</b>' as a friend?", PopupText);
			ShownPopup.Button1Tapped();
			Settle();
			Assert.Equal(new[] { ann.PlayFabId }, me.Friends);
			Assert.True(Shown(item, "removeButton"));
			Dismiss();

			screens.PopTo(buddies);
			Settle();
			// Back on the list, Ann has no points, so her 0 ranks below the player's 200.
			Assert.Equal(new[] { "Me 200 (you)", "Ann 0" }, Rows(buddies).Select(Text));
			Scene.Get<BuddyInfoItems>(buddies, "list").Unfriend(Rows(buddies).First(row => row.Model.Label == "Ann"));
			Settle();
			Assert.Equal("UNFRIEND | Are you sure you want to unfriend '<b>Ann</b>'?", PopupText);
			ShownPopup.Button1Tapped();
			Settle();
			Assert.Empty(me.Friends);
			Assert.Equal(new[] { "Me 200 (you)" }, Rows(buddies).Select(Text));
		}

		[Fact]
		public void SearchTakesAnEmailOrAUsernameAndRefusesSpacesAndThePlayer()
		{
			PlayFabAccount ann = PlayFabServer.CreateAccount("ann", "ann@mail.example", "pw", "Ann");
			SignInAsMe();
			screens.Push(Scene.Find<SearchForBuddy>());
			Settle();
			SearchForBuddy search = (SearchForBuddy)Current;
			AddBuddyItemView item = Scene.Get<AddBuddyItemView>(search, "item");

			// A search of only spaces is ignored with no popup. Text with an inner space is
			// refused before searching.
			Search(search, "  ");
			Assert.Null(PopupText);
			Search(search, "ann lee");
			Assert.Equal("Please enter a valid username or email address.", PopupText);
			Dismiss();
			// Outer spaces are trimmed, so this searches for the player, and search does not
			// return the player's own account.
			Search(search, " me ");
			Assert.Equal("SEARCH FAILED | User not found.", PopupText);
			Assert.False(item.gameObject.activeSelf);
			Dismiss();

			// An email address finds the same account as its username.
			Search(search, "ann@mail.example");
			Assert.Null(PopupText);
			Assert.True(item.gameObject.activeSelf);
			Assert.Equal(ann.PlayFabId, item.Model.PlayFabId);
			Assert.True(Shown(item, "addButton"));

			// A buddy already added is offered for removal.
			me.Friends.Add(ann.PlayFabId);
			Search(search, "ann");
			Assert.False(Shown(item, "addButton"));
			Assert.True(Shown(item, "removeButton"));
		}

		[Fact]
		public void OnlyTheFirstBuddyEverAddedGivesThreeLives()
		{
			PlayFabAccount ann = PlayFabServer.CreateAccount("ann", "ann@mail.example", "pw", "Ann");
			PlayFabAccount bob = PlayFabServer.CreateAccount("bob", "bob@mail.example", "pw", "Bob");
			SignInAsMe();
			int lives = User.Data.Lives();

			// A failed add shows a failure popup and gives no lives.
			PlayFabServer.Unreachable = true;
			Friends.Add(new AddBuddyItem(ann.PlayFabId, "ann", false));
			ShownPopup.Button1Tapped();
			Settle();
			Assert.StartsWith("ADD USER FAILED | ", PopupText);
			Assert.Equal(lives, User.Data.Lives());
			Dismiss();

			PlayFabServer.Unreachable = false;
			// The first successful add awards 3 lives, even though an earlier attempt for the same
			// user failed.
			Friends.Add(new AddBuddyItem(ann.PlayFabId, "ann", false));
			ShownPopup.Button1Tapped();
			Settle();
			Assert.Equal("CONGRATS! | You have been awarded <b>3 lives</b>!", PopupText);
			Assert.Equal(lives + 3, User.Data.Lives());
			Dismiss();

			// A second buddy is added with no popup and no lives, so the award is kept to the
			// first.
			Friends.Add(new AddBuddyItem(bob.PlayFabId, "bob", false));
			ShownPopup.Button1Tapped();
			Settle();
			Assert.Null(PopupText);
			Assert.Equal(new[] { ann.PlayFabId, bob.PlayFabId }, me.Friends);
			Assert.Equal(lives + 3, User.Data.Lives());
		}
	}
}
