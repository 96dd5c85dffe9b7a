/*
 * Binds the settings screen to the settings model: toggles for sound, notifications and
 * full-phrase typing, plus buttons for choosing categories, the tutorial, rating, support and
 * restoring purchases. OnEnable copies model values into the toggles without firing their
 * handlers, and those handlers write back into the model. The notifications toggle is checked
 * again every frame against the model and the push manager. It shows on only when the user wants
 * notifications, registration has happened and the system allows them.
 */
using System;
using Core;
using Models;
using UnityEngine;

namespace Views
{
	public class Settings: PhraseCrunchScreen
	{
		[SerializeField] private CustomToggle sound = null;
		[SerializeField] private CustomToggle notifications = null;
		[SerializeField] private CustomToggle typeFullPhrases = null;
		[SerializeField] private GameObject chooseCategories = null;
		[SerializeField] private PopupView purchasePopupView = null;
		[SerializeField] private GameObject clearLocalDataIcon = null;
		[SerializeField] private PhraseCrunchScreen chooseCategoriesScreen = null;
		[SerializeField] private Tutorial tutorialScreen = null;

		private Models.Settings model;

		public void Awake()
		{
			model = Models.Settings.Instance;

			// Shown only when the debug toggle is on; the button's handler signs out and wipes every
			// stored key through User.
			clearLocalDataIcon.SetActive(DebugToggles.Instance.showCleanDataIconOnSettingsOnAndroid);
		}

		public void OnEnable()
		{
			SetToggles();
			SetUpChooseCategoriesButton();
		}

		private void SetToggles()
		{
			sound.SetSilently(model.SoundEnabled);
			UpdateNotificationsToggleSilently();
			typeFullPhrases.SetSilently(model.TypeFullPhrasesEnabled);
		}

		private void SetUpChooseCategoriesButton()
		{
			// Shown when category swaps are already owned or a payment can be made, because
			// ChooseCategories either opens the screen directly or offers the purchase.
			chooseCategories.SetActive(userData.HasPurchasedInfiniteCategorySwaps() || BillingManager.Instance.CanMakePayments());
		}

		public void SetSound(bool value)
		{
			model.SoundEnabled = value;
		}

		public void SetSoundButton() { sound.Toggle(); }

		/// <summary>
		/// Before registration, this call starts it and the model takes the value as given. After
		/// registration, if the system blocks notifications, turning the toggle on sets it back off
		/// silently and shows a prompt. The model still stores true, so the per-frame check keeps
		/// the toggle off until the system allows notifications.
		/// </summary>
		public void SetNotifications(bool value)
		{
			var pushManager = Core.PushNotificationsManager.Instance;

			if (pushManager.HasRegisteredAlready())
			{
				if (value && !pushManager.AreNotificationsAllowed())
				{
					notifications.SetSilently(false);
					AskToEnableNotifications();
				}
			}
			else
			{
				pushManager.Register();
			}

			model.NotificationsEnabled = value;
		}

		private void AskToEnableNotifications()
		{
			popup.Alert(Popup.Type.Alert1, null, "Please enable notifications for\nPhrase Crunch within your\nphone settings.");
		}

		public void SetNotificationsButton() { notifications.Toggle(); }

		/// <summary>
		/// Owners go straight to the category screen. Others get the purchase offer, whose second
		/// callback opens the same screen while the other two do nothing.
		/// </summary>
		public void ChooseCategories()
		{
			if (userData.HasPurchasedInfiniteCategorySwaps())
				screens.Push(chooseCategoriesScreen);

			else
				InfiniteCategorySwaps.Instance.AskToPurchase
				(
					() => { },
					() => screens.Push(chooseCategoriesScreen),
					error => { },
					"Purchase <b>Infinite Skips</b>\nto Select Categories!\n\nBonus Category: <b>'Brands'</b>",
					purchasePopupView
				);
		}

		public void SetTypeFullPhrases(bool value) { model.TypeFullPhrasesEnabled = value; }

		public void SetTypeFullPhrasesButton() { typeFullPhrases.Toggle(); }

		public void Rate() { RateManager.Instance.Rate("Settings"); }

		public void Tutorial()
		{
			tutorialScreen.SetUp(false);
			screens.Push(tutorialScreen);
		}

		/// <summary>
		/// One confirmation offers two actions, emailing support or restoring purchases; the first
		/// callback does nothing.
		/// </summary>
		public void ContactSupportButton()
		{
			Popup.Instance.Confirmation
			(
				Popup.Type.Alert2,
				null,
				"What would you like to do?",
				() => {},
				"Email Support",
				() => ContactSupport.Instance.Show(),
				"Restore Purchases",
				RestorePurchases
			);
		}

		/// <summary>
		/// A processing popup stays up while billing restores. Both outcomes hide it and show their
		/// alert only from the hide callback, so the two popups never appear at once.
		/// </summary>
		private void RestorePurchases()
		{
			Popup.Instance.Processing();
			BillingManager.Instance.RestorePurchases(RestorePurchasesSucceeded, RestorePurchasesFailed);
		}

		private void RestorePurchasesSucceeded()
		{
			Popup.Instance.Hide(() => Popup.Instance.Alert(Popup.Type.Alert2, null, "Your purchases have been restored!"));
		}

		private void RestorePurchasesFailed(string error)
		{
			Popup.Instance.Hide(() => Popup.Instance.Alert(Popup.Type.Alert2, null, "Restore could not be completed."));
		}

		public void Update()
		{
			// The singleton instance is sometimes lost in the native plugin when coming back from the background on iOS.
			// Because of this, we need to update the setting every frame. So that the Core.Toggle will not make a sound,
			// we toggle the value without notification, when necessary.

			UpdateNotificationsToggleSilently();
		}

		private void UpdateNotificationsToggleSilently()
		{
			var pushManager = Core.PushNotificationsManager.Instance;
			// All three conditions must hold. For example, model on and registered but disallowed
			// by the system gives false, so an on toggle is switched off.
			var notificationsShouldBeOn = model.NotificationsEnabled && pushManager.HasRegisteredAlready() && pushManager.AreNotificationsAllowed();

			// Both ways are silent, so the toggle's change handler does not fire.
			if (notifications.isOn)
			{
				if (!notificationsShouldBeOn)
					notifications.SetSilently(false);
			}
			else
			{
				if (notificationsShouldBeOn)
					notifications.SetSilently(true);
			}
		}

		#region Clear Local Data

		/// <summary>
		/// The popup asks for a restart instead of reloading anything here.
		/// </summary>
		public void ClearLocalData()
		{
			user.ClearLocalData();
			Popup.Instance.Show(Popup.Type.Alert2, "Local data cleared", "Please restart the game.");
		}

		#endregion
	}
}
