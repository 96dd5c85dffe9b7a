/*
 * Tests guest sharing: text invites through a contact picker that upload an optional image and
 * post a single message to the SMS gateway. It covers how many contacts earn the lives,
 * phone-number standardizing, greying of contacts already invited, store shares on social sheets,
 * buddy invites by device model, and referral credits turned into lives at login. The fake web
 * host records every request, and gateway requests are those whose paths start with "/v1/".
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Example;
using Models;
using UnityEngine;
using UnityEngine.UI;
using Views;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Game.Tests
{
	public class SharingTests : GameTest
	{
		/// <summary>
		/// The placeholders &lt;appName&gt;, &lt;imageUrl&gt; and &lt;appUrl&gt; appear filled in
		/// the text that is sent.
		/// </summary>
		private const string Message = "I beat level 3 on <appName>! <imageUrl>\n<appUrl>";
		private const string Url = "https://link.example/abc";
		/// <summary>
		/// Set by the success and failure callbacks that ShareText passes in.
		/// </summary>
		private bool succeeded, failed;

		private void PlayAsGuestWith(params AddressBookContact[] contacts)
		{
			NPBinding.AddressBook.Contacts.AddRange(contacts);
			PlayAsGuest();
			Dismiss();
		}

		/// <summary>
		/// Shares by text as a caller does; runs until the contact picker or an alert shows.
		/// </summary>
		private void ShareText(int lives, bool disableShared, byte[] image = null)
		{
			// The second text has no <imageUrl>, and it is the one sent when the upload fails. The
			// lives argument sets both the reward and the number of contacts needed. With
			// disableShared set, earlier invitees are locked.
			ShareView.Instance.ShareOnText(Message, "I beat level 3 on <appName>!\n<appUrl>", Url, image, null, () => succeeded = true, () => failed = true, lives, disableShared);
			// Stops within 300 frames, once the picker has finished its transition or once a popup
			// other than the processing one shows.
			Host.RunUntil(() => (Current is SelectContacts && !screens.IsTransitioning()) || (PopupText != null && PopupText != "(processing)"), 300);
			Settle(5);
		}

		private SelectContacts Picker
		{
			get { return (SelectContacts)Current; }
		}

		/// <summary>
		/// The contact rows shown: each name, and whether its toggle can be tapped.
		/// </summary>
		private List<ContactItemView> Rows()
		{
			// Rows that are not active in the hierarchy are skipped, so rows hidden by a search
			// drop out. Rows whose model has IsUser false are skipped too.
			return Scene.Get<ContactItems>(Picker, "items").GetComponentsInChildren<ContactItemView>(true).Where(row => row.gameObject.activeInHierarchy && row.Model.IsUser).ToList();
		}

		/// <summary>
		/// Taps the rows of the given contacts.
		/// </summary>
		private void Pick(params string[] names)
		{
			foreach (ContactItemView row in Rows().Where(row => names.Contains(row.Model.Username)))
			{
				row.ToggledFromButton();
			}
		}

		private void SendInvite()
		{
			Picker.SendInvite();
			// The gateway answers on another thread, after as many frames as the machine runs meanwhile.
			Host.RunUntil(() => PopupText != "(processing)", 100000);
			Settle(5);
		}

		private IEnumerable<string> Messages()
		{
			// Only gateway requests are returned, not the image upload.
			return web.Requests.Where(r => r.Path.StartsWith("/v1/")).Select(r => r.Text);
		}

		[Fact]
		public void TextInviteUploadsTheImageSendsOneMessageAndGivesTheLives()
		{
			PlayAsGuestWith(new AddressBookContact("Ann", "Lee", "+1 650-253-0001"), new AddressBookContact("Bob", null, "+44 20 7946 0958"), new AddressBookContact("Cy", "Ho", "+1 650-253-0003"));
			int lives = User.Data.Lives();
			ShareText(3, true, new byte[] { 1, 2, 3 });
			Assert.Equal(new[] { "Ann Lee", "Bob", "Cy Ho" }, Rows().Select(row => row.Model.Username));

			Picker.SelectAllToggledFromButton();
			SendInvite();
			// The message carries the address the upload answered.
			Assert.Matches("^{\"src\":\"YOUR_PLIVO_NUMBER\",\"dst\":\"16502530001<442079460958<16502530003\",\"text\":\"I beat level 3 on \\w+ \\w+! " + web.BaseUrl + @"i/1\.jpg\\n" + Url + "\"}$", Messages().Single());
			Assert.True(succeeded);
			// Three lives are given, matching the lives argument.
			Assert.Equal(lives + 3, User.Data.Lives());
			Assert.StartsWith("You will receive an additional <b>3 free lives</b> for every friend who downloads <b>", PopupText);

			ShownPopup.Button1Tapped();
			Settle();
			Assert.IsType<MainMenu>(Current);
		}

		[Fact]
		public void TextInviteAlertsWithoutContactsAndOnAGatewayErrorAndDropsAnImageThatFailedToUpload()
		{
			PlayAsGuestWith();
			int lives = User.Data.Lives();
			// With contacts access denied, the share stops at a popup that asks to enable
			// contacts.
			NPBinding.AddressBook.AuthorizationStatus = eABAuthorizationStatus.DENIED;
			ShareText(3, false);
			Assert.StartsWith("Please enable contacts for ", PopupText);
			Dismiss();

			NPBinding.AddressBook.AuthorizationStatus = eABAuthorizationStatus.AUTHORIZED;
			// The only contact has a number too short to be valid, so there is no one to show and
			// the player stays on the main menu.
			NPBinding.AddressBook.Contacts.Add(new AddressBookContact("Ann", "Lee", "12"));
			ShareText(3, false);
			Assert.Equal("You don't have any contacts!", PopupText);
			Assert.IsType<MainMenu>(Current);
			Dismiss();

			NPBinding.AddressBook.Contacts.Add(new AddressBookContact("Bob", null, "+1 650-253-0002"));
			// Both the upload and the gateway fail. The message is still sent, but without an
			// image address, and the gateway's error becomes the alert.
			web.Fail("/upload", 500, "Upload failed");
			web.Fail("/v1/", 400, "{\"error\":\"invalid dst\"}");
			ShareText(0, false, new byte[] { 1 });
			Pick("Bob");
			SendInvite();
			Assert.Equal("ERROR | Invitations could not be sent. Please check your contact's phone numbers.", PopupText);
			Assert.EndsWith("!\\n" + Url + "\"}", Messages().Single());
			Assert.False(succeeded);
			Dismiss();
			// The failure callback fires only after the error popup is dismissed, and no lives are
			// given.
			Assert.True(failed);
			Assert.Equal(lives, User.Data.Lives());
		}

		[Fact]
		public void InvitingForLivesTakesAsManyContactsAsLivesOrAllThereAre()
		{
			PlayAsGuestWith(new AddressBookContact("Ann", "Lee", "+1 650-253-0001"), new AddressBookContact("Bob", null, "+1 650-253-0002"), new AddressBookContact("Cy", "Ho", "+1 650-253-0003"));
			int lives = User.Data.Lives();
			ShareText(2, false);
			Pick("Ann Lee");
			SendInvite();
			// With a lives argument of 2, a single pick is refused and the alert names how many
			// contacts are needed.
			Assert.Equal("Please select at least <b>2 contacts</b> to be awarded with free lives.", PopupText);
			Dismiss();
			// A contact found by search and ticked brings the whole list back.
			Scene.Get<InputField>(Picker, "search").text = "CY";
			Host.RunFrames(3);
			Assert.Equal(new[] { "Cy Ho" }, Rows().Select(row => row.Model.Username));
			Pick("Cy Ho");
			Host.RunFrames(3);
			Assert.Equal(3, Rows().Count);
			SendInvite();
			Assert.Equal(lives + 2, User.Data.Lives());
			ShownPopup.Button1Tapped();
			Settle();

			// Five lives with three contacts: the alert asks for three, all the contacts there
			// are, rather than five.
			ShareText(5, false);
			Pick("Ann Lee", "Bob");
			SendInvite();
			Assert.Equal("Please select at least <b>3 contacts</b> to be awarded with free lives.", PopupText);
			Dismiss();
			Pick("Cy Ho");
			SendInvite();
			// One gateway request per invite in this test; lives rose by 2 and then by 5, making
			// 7.
			Assert.Equal(2, Messages().Count());
			Assert.Equal(lives + 7, User.Data.Lives());
		}

		[Fact]
		public void PhoneNumbersAreStandardizedAndAContactNeedsANameAndAValidFirstNumber()
		{
			StartGame();
			Contacts contacts = Contacts.Instance;
			// Text with no digits standardizes to null.
			Assert.Null(contacts.Standarize("call me"));

			// The contacts are a full contact, one with no number, one with a blank name, and one
			// with only a last name whose first number is short and second is valid.
			NPBinding.AddressBook.Contacts.AddRange(new[]
			{
				new AddressBookContact("Ann", "Lee", "+1 650-253-0001"),
				new AddressBookContact("Bob", null),
				new AddressBookContact(" ", null, "+1 650-253-0002"),
				new AddressBookContact(null, "Ho", "12", "+1 650-253-0003"),
			});
			contacts.Read(() => { }, null);
			Host.RunFrame();
			// The contact with the blank name is left out of All; the others are named by their
			// non-empty parts.
			Assert.Equal(new[] { "Ann Lee", "Bob", "Ho" }, contacts.All.Select(Util.NormalizedNameOf));
			// Only the first number is checked, so the last contact is excluded despite its valid
			// second number.
			Assert.Equal(new[] { "Ann Lee" }, contacts.AllWithValidPhoneNumbers.Select(Util.NormalizedNameOf));
		}

		[Fact]
		public void InvitedContactsAreGreyedTheNextTime()
		{
			PlayAsGuestWith(new AddressBookContact("Ann", "Lee", "+1 650-253-0001"), new AddressBookContact("Bob", null, "+1 650-253-0002"));
			ShareText(1, true);
			Pick("Ann Lee");
			SendInvite();
			ShownPopup.Button1Tapped();
			Settle();

			NPBinding.AddressBook.Contacts.Add(new AddressBookContact("Cy", "Ho", "+1 650-253-0003"));
			ShareText(1, true);
			// Each row is rendered as its name plus whether its toggle can be tapped; only the
			// contact invited earlier is locked.
			Assert.Equal(new[] { "Ann Lee False", "Bob True", "Cy Ho True" }, Rows().Select(row => row.Model.Username + " " + Scene.Get<CustomToggle>(row, "toggle").IsInteractable()));
			Picker.SelectAllToggledFromButton();
			// Select all skips the locked row.
			Assert.Equal(new[] { "Bob", "Cy Ho" }, Scene.Get<ContactItems>(Picker, "items").Selected.Select(item => item.Username));
		}

		[Fact]
		public void SocialShareFromTheStoreGivesLivesOnceAndAlertsWhenUnavailable()
		{
			PlayAsGuestWith();
			int lives = User.Data.Lives();
			Store.Instance.Show();
			Settle();
			Store.Instance.Facebook();
			Settle();
			FBShareComposer sheet = (FBShareComposer)NPBinding.Sharing.Shown.Single();
			Assert.Matches("^Engage your brain with #\\w+, the fast-paced word game!$", sheet.Text);
			// The sheet links to BranchIoManager's URL.
			Assert.Equal(BranchIoManager.Instance.Url, sheet.URL);
			Assert.Equal("THANK YOU! | You have been awarded with <b>3 lives</b>!", PopupText);
			Assert.Equal(lives + 3, User.Data.Lives());
			// A store share gives 3 lives at once and sets the shared flag.
			Assert.True(User.Data.HasSharedFromStoreOrInvitedPeople());
			Dismiss();

			NPBinding.Sharing.TwitterShareServiceAvailable = false;
			Store.Instance.Twitter();
			Settle();
			// An unavailable service shows an error popup instead of a sheet.
			Assert.Equal("ERROR | Twitter is not available.", PopupText);
			Dismiss();

			Store.Instance.Facebook();
			Settle();
			// A second store share opens another sheet but gives no reward and shows no popup.
			Assert.Equal(2, NPBinding.Sharing.Shown.Count);
			Assert.Null(PopupText);
			Assert.Equal(lives + 3, User.Data.Lives());
		}

		[Fact]
		public void InvitingBuddiesSharesByTextOnPhonesAndOnFacebookOnIPads()
		{
			PlayAsGuestWith(new AddressBookContact("Ann", "Lee", "+1 650-253-0001"));
			int lives = User.Data.Lives();
			screens.Push(Scene.Find<ManageBuddies>());
			Settle();
			// On a phone model the invite opens the contact picker. On a tablet model it opens a
			// share sheet and gives no lives, but still sets the shared flag.
			SystemInfo.deviceModel = "iPhone10,1";
			((ManageBuddies)Current).InviteBuddies();
			Host.RunUntil(() => Current is SelectContacts, 300);
			Settle();
			Assert.IsType<SelectContacts>(Current);
			Picker.GoBackRequested();
			Settle();

			SystemInfo.deviceModel = "iPad7,5";
			((ManageBuddies)Current).InviteBuddies();
			Settle();
			Assert.StartsWith("Add me on #", ((FBShareComposer)NPBinding.Sharing.Shown.Single()).Text);
			Assert.Null(PopupText);
			Assert.Equal(lives, User.Data.Lives());
			Assert.True(User.Data.HasSharedFromStoreOrInvitedPeople());
		}

		[Fact]
		public void ReferralCreditsAreRedeemedForLivesOnAFreshLogin()
		{
			// Two credits exist before the game starts. The fresh guest login redeems them at 3
			// lives each, 6 in all, leaving no credits.
			Branch.AddCredits(2);
			StartGame();
			int lives = User.Data.Lives();
			((SignInOptions)Current).PlayAsGuest();
			Settle();
			Assert.StartsWith("CONGRATS! | 2 friends installed ", PopupText);
			Assert.EndsWith(" through your share link!  You have been awarded <b>6 lives</b>!", PopupText);
			Assert.Equal(lives + 6, User.Data.Lives());
			Assert.Equal(0, BranchIoManager.Instance.Credits());
		}
	}
}
