/*
 * Tests the store and paid features: buying lives only once a payment is marked, buying and
 * restoring infinite skips from Settings, choosing categories, the ad request at start, the
 * bonus-category sale offer, the daily skip limit, the hourly sale-day check with its retry, and
 * the time-zone offset sent with the news request. Payments come from the fake billing, and sale
 * days and news come from PlayFabServer. Each bought product must appear exactly once in the
 * Tapjoy purchase log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Example;
using Models;
using PlayFab;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;
using Views;
using Xunit;

namespace Game.Tests
{
	public class StoreTests : GameTest
	{
		private const string ThankYou = "THANK YOU! | You can now adjust categories in <b>Settings</b>.";
		private const string PurchaseFailed = "PURCHASE FAILED | Purchase could not be completed.";

		/// <summary>
		/// Lets the popup animations and the billing or backend replies run.
		/// </summary>
		private static void Wait()
		{
			// Runs two seconds of game time, which is enough at a time scale of 1.
			Host.RunSeconds(2);
		}

		private void SignedIn()
		{
			// Creates the backend account before the game starts so that the sign-in can find it.
			PlayFabServer.CreateAccount("ann", "ann@example.com", "secret1");
			StartGame();
			SignIn("ann", "secret1");
			Assert.IsType<MainMenu>(Current);
		}

		private Views.Settings OpenSettings()
		{
			((MainMenu)Current).Settings();
			Settle();
			return (Views.Settings)Current;
		}

		private StoreContent Content(string name)
		{
			return Scene.Get<StoreContent>(Store.Instance, name);
		}

		[Fact]
		public void StoreSellsLivesOnlyOnceThePaymentIsMade()
		{
			// A guest has no news from the backend, so no sale day.
			PlayFabServer.StoreSale = true;
			PlayAsGuest();
			StoreButton button = Current.GetComponentInChildren<StoreButton>();
			Text lives = Scene.Get<Text>(button, "lives");
			// A guest starts with three lives, and the store button shows that count.
			Assert.Equal("3", lives.text);
			Assert.True(Scene.Get<Button>(button, "button").interactable);

			button.Tapped();
			Wait();
			StoreContent content = Content("contentRegular");
			Assert.True(Store.Instance.IsShowing());
			Assert.True(content.gameObject.activeSelf);
			Assert.False(Content("contentSale").gameObject.activeSelf);
			StoreItem[] items = content.GetComponentsInChildren<StoreItem>();
			Assert.Equal(new[] { "$0.99", "$2.99", "$4.99" }, items.Select(item => Scene.Get<Text>(item, "priceText").text));
			Assert.True(content.RemoveAdsSection.activeSelf);
			Assert.True(content.FreeLivesLabel.activeSelf);

			// Marks the product as paid so that buying it succeeds; items[1] is the $2.99 pack.
			NPBinding.Billing.MarkPaid("Lives.15");
			Store.Instance.Selected(items[1]);
			Wait();
			Assert.Equal("Thank you for your purchase!", PopupText);
			// The 3 starting lives plus the 15 bought make 18, and the remove-ads section hides
			// after the purchase.
			Assert.Equal(18, User.Data.Lives());
			Assert.Equal("18", lives.text);
			Assert.False(content.RemoveAdsSection.activeSelf);
			// The purchase is tracked with its product id and its price.
			Assert.Equal(new TrackedPurchase("Lives.15", string.Empty, 2.99, null), Tapjoy.Purchases.Single());
			ShownPopup.CloseTapped();
			Wait();

			// The payment is spent: buying again needs a new one.
			Store.Instance.Selected(items[1]);
			Wait();
			Assert.Equal(PurchaseFailed, PopupText);
			Assert.Equal(18, User.Data.Lives());
			Assert.Single(Tapjoy.Purchases);
			ShownPopup.CloseTapped();
			Store.Instance.Hide();
			Wait();
			Assert.False(Store.Instance.IsShowing());
			Store.Instance.Show();
			Wait();
			// The remove-ads section stays hidden after the store reopens.
			Assert.False(content.RemoveAdsSection.activeSelf);

			// On a device that cannot pay, the store button does nothing once its screen shows again.
			NPBinding.Billing.PaymentsPossible = false;
			((MainMenu)Current).Settings();
			Settle();
			Tap(Current.GetComponentInChildren<Header>().GoBack);
			// Going back from Settings shows the menu again, and its store button is now disabled.
			Assert.False(Scene.Get<Button>(button, "button").interactable);
		}

		[Fact]
		public void SettingsAsksToBuyInfiniteSkipsAndRestoresWhatWasPaid()
		{
			PlayAsGuest();
			Views.Settings settings = OpenSettings();
			settings.ChooseCategories();
			Wait();
			// Without the skips, choosing categories offers them at $2.99.
			Assert.Equal("Purchase <b>Infinite Skips</b> to Select Categories!  Bonus Category: <b>'Brands'</b>", PopupText);
			Assert.Equal("$2.99", Text(ShownPopup, "button1Label"));
			ShownPopup.Button1Tapped();
			Wait();
			// Nothing has been paid, so the purchase fails and the player stays on Settings.
			Assert.Equal(PurchaseFailed, PopupText);
			ShownPopup.CloseTapped();
			Wait();
			Assert.Same(settings, Current);
			Assert.False(User.Data.HasPurchasedInfiniteCategorySwaps());

			// Restore Purchases, with nothing paid, then with the skips paid for, then again.
			void Restore()
			{
				// The support popup's second button restores purchases.
				settings.ContactSupportButton();
				Wait();
				ShownPopup.Button2Tapped();
				Wait();
				Assert.Equal("Your purchases have been restored!", PopupText);
				ShownPopup.CloseTapped();
				Wait();
			}
			Restore();
			Assert.False(User.Data.HasPurchasedInfiniteCategorySwaps());

			NPBinding.Billing.MarkPaid("InfiniteCategorySwaps");
			Restore();
			Assert.True(User.Data.HasPurchasedInfiniteCategorySwaps());
			// A restore that finds the skips tracks the purchase once; restoring again adds no
			// record.
			Assert.Equal("InfiniteCategorySwaps", Tapjoy.Purchases.Single().ProductId);
			Restore();
			Assert.Single(Tapjoy.Purchases);

			// With the skips owned, the chooser opens directly with no popup.
			settings.ChooseCategories();
			Settle();
			Assert.IsType<ChooseCategories>(Current);
			Assert.Null(PopupText);
		}

		[Fact]
		public void ChoosingCategoriesSavesEachSwitchAndKeepsOneOn()
		{
			PlayAsGuest();
			NPBinding.Billing.MarkPaid("InfiniteCategorySwaps");
			Views.Settings settings = OpenSettings();
			settings.ChooseCategories();
			Wait();
			ShownPopup.Button1Tapped();
			Wait();
			// Buying succeeds because the product was marked paid, and the thank-you popup points
			// to Settings.
			Assert.Equal(ThankYou, PopupText);
			ShownPopup.CloseTapped();
			Wait();
			Settle();
			ChooseCategories chooser = Assert.IsType<ChooseCategories>(Current);

			List<CustomToggle> toggles = Scene.Get<List<CustomToggle>>(chooser, "toggles");
			List<Text> labels = Scene.Get<List<Text>>(chooser, "labels");
			// Only toggles whose game object is active are in use. Their labels are the categories
			// in alphabetical order, with Brands included after the purchase.
			List<int> used = Enumerable.Range(0, toggles.Count).Where(i => toggles[i].gameObject.activeSelf).ToList();
			Assert.Equal(Phrases.Instance.Categories.OrderBy(category => category), used.Select(i => labels[i].text));
			Assert.Contains("Brands", used.Select(i => labels[i].text));
			Assert.All(used, i => Assert.True(toggles[i].isOn));

			int last = used.Last();
			string kept = labels[last].text;
			// Turning off every category but the last saves each change at once.
			foreach (int i in used.Take(used.Count - 1))
			{
				toggles[i].ButtonOnClicked();
				Assert.False(User.Data.IsCategoryActive(labels[i].text));
			}
			// Tapping the last active category is refused: the switch stays on and the category
			// stays active, so the picked phrase must come from it.
			toggles[last].ButtonOnClicked();
			Assert.True(toggles[last].isOn);
			Assert.True(User.Data.IsCategoryActive(kept));
			Assert.Equal(kept, Phrases.Instance.PickRandomPhrase(1, 10, null).catSubPair.category);

			// Switching a category back on saves it as active at once.
			toggles[used[0]].ButtonOffClicked();
			Assert.True(User.Data.IsCategoryActive(labels[used[0]].text));

			// Back in Settings and in again: the switches show what was saved.
			screens.Pop();
			Settle();
			settings.ChooseCategories();
			Settle();
			Assert.Same(chooser, Current);
			// On return only the first and the last toggles are on, and the same chooser screen is
			// shown again.
			Assert.Equal(new[] { used[0], last }, used.Where(i => toggles[i].isOn));
		}

		[Fact]
		public void AdContentIsAskedForAtTheStartNotAtEachGameEnd()
		{
			PlayAsGuest();
			// Only the interstitial placement is requested at login. Leaving a game-end screen
			// requests no more and shows none.
			Assert.Equal(new[] { "interstitial" }, TJPlacement.Requests);
			EndDailyChallenge end = Scene.Find<EndDailyChallenge>();
			screens.Push(end);
			Settle();
			end.MainMenu();
			Settle();
			Assert.IsType<MainMenu>(Current);
			Assert.Single(TJPlacement.Requests);
			Assert.Empty(TJPlacement.Shows);
		}

		[Fact]
		public void TheBonusCategoryOfferSellsTheSaleSkipsWhichUnlockBrands()
		{
			PlayAsGuest();
			Assert.DoesNotContain("Brands", Phrases.Instance.Categories);
			Assert.False(User.Data.IsCategoryActive("Brands"));
			// Every category but Brands off: no phrase can be picked.
			User.Data.SetInactiveCategories(Phrases.Instance.Categories.ToList());
			Assert.Null(Phrases.Instance.PickRandomPhrase(1, 10, null));

			// The bonus-category offer sells the sale product.
			RecurringPopup offer = Scene.Get<List<RecurringPopup>>(RecurringPopups.Instance, "popups")[5];
			NPBinding.Billing.MarkPaid("InfiniteCategorySwaps.Sale");
			bool done = false;
			offer.Show(() => done = true);
			Wait();
			Assert.StartsWith("BONUS CATEGORY |", PopupText);
			ShownPopup.Button1Tapped();
			Wait();
			Assert.Equal(ThankYou, PopupText);
			ShownPopup.CloseTapped();
			Wait();
			Assert.True(done);
			// The sale product is tracked at 1.49.
			Assert.Equal(new TrackedPurchase("InfiniteCategorySwaps.Sale", string.Empty, 1.49, null), Tapjoy.Purchases.Single());

			// The purchase unlocks Brands: it joins the categories and is active. Being the only
			// active category, it is the one the pick falls on.
			Assert.Contains("Brands", Phrases.Instance.Categories);
			Assert.True(User.Data.IsCategoryActive("Brands"));
			Assert.Equal("Brands", Phrases.Instance.PickRandomPhrase(1, 10, null).catSubPair.category);
		}

		[Fact]
		public void ThreeSkipsADayThatDoNotCarryOver()
		{
			PlayAsGuest();
			UserData data = User.Data;
			// One swap is used, and then the stored date of the last swap is moved back so that
			// today counts as a new day.
			data.UseCategorySwap();
			// The next day brings three again; unused ones do not carry over.
			PersistenceManager.Instance.SetString("date-of-last-category-swap", "1/1/2000");
			// On the new day there are three swaps again, whatever was used before.
			Assert.Equal(3, data.CategorySwapsLeft());
			data.UseCategorySwap();
			data.UseCategorySwap();
			data.UseCategorySwap();
			// A fourth swap on the same day throws.
			Assert.Throws<Exception>(() => data.UseCategorySwap());
		}

		[Fact]
		public void SaleDaySwitchesOnTheHourlyCheckAndRetriesTwoMinutesAfterAFailure()
		{
			SignedIn();
			Assert.False(User.Instance.IsSalesDay());
			// Game time runs 60 times faster (2 seconds a frame) while waiting for the checks.
			Time.timeScale = 60;
			PlayFabServer.StoreSale = true;
			// 3580 seconds falls just short of the hourly check, so the sale is still off; 30
			// seconds more passes the check.
			Host.RunSeconds(3580);
			Assert.False(User.Instance.IsSalesDay());
			Host.RunSeconds(30);
			Assert.True(User.Instance.IsSalesDay());
			Time.timeScale = 1;
			Store.Instance.Show();
			Wait();
			Assert.True(Content("contentSale").gameObject.activeSelf);
			Store.Instance.Hide();
			Wait();

			// The next check fails: the last answer stands until a retry gets through.
			Time.timeScale = 60;
			PlayFabServer.Unreachable = true;
			PlayFabServer.StoreSale = false;
			// The check an hour later fails because the server is unreachable, so the last answer,
			// a sale day, stands.
			Host.RunSeconds(3600);
			Assert.True(User.Instance.IsSalesDay());
			PlayFabServer.Unreachable = false;
			// The retry comes two minutes after the failure: it has not run after 90 seconds, but
			// it has after 40 more, 130 in all, and reports no sale.
			Host.RunSeconds(90);
			Assert.True(User.Instance.IsSalesDay());
			Host.RunSeconds(40);
			Assert.False(User.Instance.IsSalesDay());
			Time.timeScale = 1;
			Store.Instance.Show();
			Wait();
			Assert.True(Content("contentRegular").gameObject.activeSelf);
			Assert.False(Content("contentSale").gameObject.activeSelf);
		}

		[Fact]
		public void NewsSendsTheTimeZoneOffsetOfToday()
		{
			// A zone that keeps daylight saving time today, so today's offset is not its standard one.
			string zone = TimeZoneInfo.FindSystemTimeZoneById("America/New_York").IsDaylightSavingTime(DateTime.UtcNow) ? "America/New_York" : "Australia/Sydney";
			string machineZone = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", zone);
			// TimeZoneInfo caches the local zone, so the cache is cleared after TZ changes here
			// and again when it is restored.
			TimeZoneInfo.ClearCachedData();
			try
			{
				SignedIn();
				// The offset is sent in minutes and must equal today's local offset, daylight
				// saving included.
				Assert.Equal(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes, PlayFabServer.NewsRequests.First().GetProperty("offset").GetDouble());
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", machineZone);
				TimeZoneInfo.ClearCachedData();
			}
		}
	}
}
