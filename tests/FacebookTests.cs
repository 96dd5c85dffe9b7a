/*
 * Covers signing up and signing in with Facebook, completing the profile that a Facebook sign-up
 * leaves without a username, and listing and adding Facebook friends as buddies. An account
 * created with a token string as its fifth argument is linked to Facebook, and a Facebook sign-in
 * or sign-up with that token finds it. Each test checks both the screen reached and the accounts
 * on PlayFabServer. Several relaunch the game to show what is kept between launches.
 */
using System.Linq;
using Core;
using Example;
using Facebook.Unity;
using Models;
using PlayFab;
using UnityEngine.UI;
using Views;
using Xunit;

namespace Game.Tests
{
	public class FacebookTests : GameTest
	{
		[Fact]
		public void SignUpWithFacebookCreatesTheAccountAndAsksForAUsername()
		{
			StartGame();
			((SignInOptions)Current).SignUpWithFacebook();
			Settle();
			// The account is made at once, before a username is chosen, and the Facebook email is
			// kept locally.
			Assert.IsType<CompleteProfile>(Current);
			Assert.Single(PlayFabServer.Accounts);
			Assert.Equal(FB.LocalUser.Email, PersistenceManager.Instance.GetString("facebook-email"));

			// Quitting before choosing a name asks for it again at the next launch.
			RestartGame();
			Assert.IsType<CompleteProfile>(Current);
		}

		[Fact]
		public void ACancelledLoginMakesNoAccountAndAnExistingOneIsRefused()
		{
			StartGame();
			FB.CancelNextLogin = true;
			((SignInOptions)Current).SignUpWithFacebook();
			Settle();
			// A cancelled login returns silently to the options, with no account and no popup.
			Assert.IsType<SignInOptions>(Current);
			Assert.Null(PopupText);
			Assert.Empty(PlayFabServer.Accounts);

			// With an account already linked to the same token, sign-up refuses rather than
			// signing in.
			PlayFabServer.CreateAccount("sam", "sam@mail.example", "secret1", "sam", FB.LocalUser.TokenString);
			((SignInOptions)Current).SignUpWithFacebook();
			Settle();
			Assert.IsType<SignInOptions>(Current);
			Assert.Equal("SIGN UP FAILED | Account already exists.", PopupText);
			Assert.Single(PlayFabServer.Accounts);
		}

		[Fact]
		public void SignInWithFacebookOpensTheLinkedAccount()
		{
			PlayFabAccount sam = PlayFabServer.CreateAccount("sam", "sam@mail.example", "secret1", "sam", FB.LocalUser.TokenString);
			sam.Data["lives"] = "9";
			StartGame();
			((SignInOptions)Current).SignIn();
			Settle();
			((Views.SignIn)Current).SignInWithFacebook();
			Settle();
			Assert.IsType<MainMenu>(Current);
			Assert.Equal("sam", User.Instance.Name());
			// The 9 lives set on the backend show that the linked account's data was loaded.
			Assert.Equal(9, User.Data.Lives());

			RestartGame();
			Assert.IsType<MainMenu>(Current);
			Assert.Equal("sam", User.Instance.Name());
		}

		[Fact]
		public void CompletingTheProfileNamesTheAccountAndOpensTheMainMenu()
		{
			PlayFabServer.CreateAccount("bea", "bea@mail.example", "secret1", "bea");
			StartGame();
			((SignInOptions)Current).SignUpWithFacebook();
			Settle();
			PlayFabAccount account = PlayFabServer.Accounts.Last();
			// The sign-up's session expires: the first request signs in with Facebook again.
			PlayFabServer.ExpireSession();
			CompleteProfile profile = Assert.IsType<CompleteProfile>(Current);
			InputField username = Scene.Get<InputField>(profile, "username");
			profile.Submit();
			Settle();
			// An empty username is refused with a prompt.
			Assert.Equal("Please enter a username.", PopupText);
			ShownPopup.CloseTapped();

			username.text = "bea";
			profile.Submit();
			Settle();
			// bea is taken by the account created at the start.
			Assert.Equal("SIGN UP FAILED | Username is not available.", PopupText);
			ShownPopup.CloseTapped();

			// The name is stored lower-cased, so Sam becomes sam for both the username and the
			// display name.
			username.text = "Sam";
			profile.Submit();
			Settle();
			Assert.IsType<MainMenu>(Current);
			Assert.Equal("sam", account.Username);
			Assert.Equal("sam", account.DisplayName);

			RestartGame();
			Assert.IsType<MainMenu>(Current);
			Assert.Equal("sam", User.Instance.Name());
		}

		[Fact]
		public void ASignUpAfterASignOutListsNoneOfTheFormerAccountsBuddies()
		{
			PlayFabAccount ann = PlayFabServer.CreateAccount("ann", "ann@mail.example", "secret1", "ann");
			PlayFabServer.CreateAccount("bea", "bea@mail.example", "secret1", "bea").Friends.Add(ann.PlayFabId);
			StartGame();
			SignIn("bea", "secret1");
			// bea's board lists bea and ann.
			Assert.Equal(new[] { "bea", "ann" }, Buddies());
			screens.Pop();
			Settle();
			((Stats)Current).SignOut();
			Tap(ShownPopup.Button1Tapped);

			// No request is pending when the sign-up ends: the former account's board still goes.
			((SignInOptions)Current).SignUpWithFacebook();
			Settle();
			Scene.Get<InputField>(Current, "username").text = "sam";
			((CompleteProfile)Current).Submit();
			Settle();
			Assert.Equal(new[] { "sam" }, Buddies());
		}

		/// <summary>
		/// From the main menu, Stats and its Crunch Buddies: the names listed.
		/// </summary>
		private string[] Buddies()
		{
			Dismiss();
			screens.Push(Scene.Find<Stats>());
			Settle();
			Dismiss();
			((Stats)Current).CrunchBuddies();
			Settle();
			Dismiss();
			return Current.GetComponentsInChildren<BuddyInfoItemView>().Where(row => row.gameObject.activeInHierarchy).Select(row => row.Model.Label).ToArray();
		}

		[Fact]
		public void AddFromFacebookLinksTheAccountListsFacebookFriendsAndAddsOne()
		{
			PlayFabAccount alice = PlayFabServer.CreateAccount("alice", "alice@mail.example", "secret1", "alice");
			PlayFabAccount bea = PlayFabServer.CreateAccount("bea", "bea@mail.example", "secret1", "bea", "fbtoken-2");
			PlayFabAccount cal = PlayFabServer.CreateAccount("cal", "cal@mail.example", "secret1", "cal", "fbtoken-3");
			PlayFabAccount dan = PlayFabServer.CreateAccount("dan", "dan@mail.example", "secret1", "dan", "fbtoken-4");
			// alice's Facebook friends are bea and cal, matched by their tokens.
			alice.FacebookFriends.AddRange(new[] { "fbtoken-2", "fbtoken-3" });
			// Dan has linked Facebook but is no Facebook friend of alice's: he is not listed.
			alice.Friends.AddRange(new[] { cal.PlayFabId, dan.PlayFabId });
			StartGame();
			SignIn("alice", "secret1");
			screens.Push(Scene.Find<ManageBuddies>());
			Settle();
			// Opening Add From Facebook first links alice's account, which sets its FacebookId.
			Scene.Find<ManageBuddies>().AddFromFacebook();
			Settle();
			Assert.IsType<AddFromFacebook>(Current);
			Assert.NotNull(alice.FacebookId);
			AddBuddyItemView[] rows = Current.GetComponentsInChildren<AddBuddyItemView>();
			// cal, already a buddy, is listed first and offers Remove; bea offers Add.
			Assert.Equal(new[] { "cal", "bea" }, rows.Select(row => Text(row, "usernameLabel")));
			Assert.True(Shown(rows[0], "removeButton"));
			Assert.True(Shown(rows[1], "addButton"));

			Scene.Find<AddRemoveFriendView>().AddOrRemove(rows[1]);
			Settle();
			Assert.Equal("ADD USER | Are you sure you want to add '<b>bea</b>' as a friend?", PopupText);
			ShownPopup.Button1Tapped();
			Settle();
			Assert.Contains(bea.PlayFabId, alice.Friends);
			// The same row switches to Remove once bea is stored among alice's friends.
			Assert.True(Shown(rows[1], "removeButton"));
		}

		[Fact]
		public void ListingFacebookFriendsFailsWhenTheLoginIsCancelled()
		{
			PlayFabServer.CreateAccount("alice", "alice@mail.example", "secret1", "alice");
			StartGame();
			SignIn("alice", "secret1");
			FB.CancelNextLogin = true;
			screens.Push(Scene.Find<AddFromFacebook>());
			Settle();
			// The list fails with a popup, and the account is left unlinked.
			Assert.Equal("LOADING LIST FAILED | Facebook login was canceled.", PopupText);
			Assert.Null(PlayFabServer.Find("alice").FacebookId);
		}
	}
}
