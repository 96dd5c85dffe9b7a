/*
 * Runs the popups shown after a level is crunched as a strict chain, one at a time. Each Check
 * step either shows its popup and passes the next step as that popup's dismissal callback, or
 * calls the next step at once. The order is mission completion, notification request, rating
 * prompt, last-level congratulation, crunch points bonus, crunch IQ range, crunch buddies share
 * and share challenge, and then the caller's callback. Every step reads the LevelCrunchProgress
 * singleton captured in Awake, so Awake must run before Check.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Views {
	public class LevelCrunchedPopups : MonoBehaviour {
		[SerializeField] private LevelCrunched container;
		[SerializeField] private Core.PopupView crunchBuddiesPopupView;

		private Models.LevelCrunchProgress model;

		public void Awake() {
			model = Core.Singleton<Models.LevelCrunchProgress>.Instance;
		}

		public void Check(Action callback) {
			Core.Singleton<MissionCompletionView>.Instance.Check(
				() => CheckNotificationsPopup(callback),
				model.CurrentLevel.Index
				);
		}

		private void CheckNotificationsPopup(Action callback) {
			// Asks only on the visit that unlocked a level, when the current level is index 2 and
			// notifications are not yet allowed.
			var mustAskForNotifications = model.JustUnlockedALevel() && 
				model.CurrentLevel.Index == 2 && 
				!Core.Singleton<Core.PushNotificationsManager>.Instance.AreNotificationsAllowed();
			if(mustAskForNotifications) {
				Core.Singleton<Core.Popup>.Instance.Confirmation(
					Core.Popup.Type.Alert2,
					"Stay in the Loop",
					"Get updates on deals and Weekly Bonuses.",
					null,
					"Yes!",
					() => {
						// Choosing "Yes" only shows instructions to enable notifications in the
						// phone settings; both answers continue to the rating check.
						Core.Singleton<Core.Popup>.Instance.Alert(
							Core.Popup.Type.Alert1,
							null,
							"Please enable notifications for\nPhrase Crunch within your\nphone settings.",
							() => CheckRateApp(callback),
							null,
							null,
							true);
					},
					"No",
					() => CheckRateApp(callback),
					null
				);
			} else {
				CheckRateApp(callback);
			}
		}

		private void CheckRateApp(Action callback) {
			var rateManager = Core.Singleton<RateManager>.Instance;

			// Asks at levels 6, 10, 14 and so on, when a level was just unlocked but not a whole
			// world. For index 10, (10 - 2) % 4 is 0, so it asks; index 8 gives 2, so it does not.
			var mustAskToRate = !rateManager.HasRatedYet()
				&& !rateManager.WasAskedToRateThisSession()
				&& model.JustUnlockedALevel()
				&& !model.JustBeatAWorld()
				&& model.CurrentLevel.Index >= 6
				&& (model.CurrentLevel.Index - 2) % 4 == 0;

			if(mustAskToRate) {
				var index = model.CurrentLevel.Index;
				// The first prompt, at level 6, asks whether the user enjoys the app; later
				// prompts ask for a rating directly.
				if(index == 6) {
					rateManager.AskUserIfTheyEnjoyTheApp(() => CheckUnlockedLastLevelPopup(callback));
				} else {
					rateManager.AskUserToRateApp(() => CheckUnlockedLastLevelPopup(callback));
				}
			} else {
				CheckUnlockedLastLevelPopup(callback);
			}
		}

		private void CheckUnlockedLastLevelPopup(Action callback) {
			if(model.JustUnlockedLastLevel()) {
				Core.Singleton<Core.Popup>.Instance.Alert(
					Core.Popup.Type.Positive,
					"CONGRATS!",
					"You finished Level Crunch!\n\nWe will continue to add levels and game variations with\nfuture updates.",
					() => CheckCrunchPointsBonusPopup(callback),
					null,
					null,
					true);
			} else {
				CheckCrunchPointsBonusPopup(callback);
			}
		}

		private void CheckCrunchPointsBonusPopup(Action callback) {
			// The bonus view's callback starts the IQ range check, whose callback continues the
			// chain.
			Core.Singleton<CrunchPointsBonusView>.Instance.Check(
				() => Core.Singleton<CrunchIqNewRangePopupView>.Instance.Check(
					() => CheckCrunchBuddiesPopup(callback)
				)
			);
		}

		private void CheckCrunchBuddiesPopup(Action callback) {
			// The crunch buddies popup appears once, on the visit that unlocks level index 11; its
			// share action is the container's ShareFromPopup.
			if(model.CurrentLevel.Index == 11 && model.JustUnlockedALevel()) {

				TapjoyUnity.Tapjoy.TrackEvent("crunch-buddies-share-popup-show", 0);
				Core.Singleton<Core.Popup>.Instance.Show(
					Core.Popup.Type.Positive,
					null,
					null,
					false,
					() => CheckSharePopup(callback),
					string.Empty,
					container.ShareFromPopup,
					string.Empty,
					null,
					crunchBuddiesPopupView
				);

			} else {
				CheckSharePopup(callback);
			}
		}

		private void CheckSharePopup(Action callback) {
			// True for level 5 and for 15, 25, 35 and so on. Level 20 gives (20 - 15) % 10 = 5, so
			// no popup appears there.
			var showSharePopup =
				model.CurrentLevel.Index == 5
				|| (model.CurrentLevel.Index >= 15 && (model.CurrentLevel.Index - 15) % 10 == 0);
			
			if(showSharePopup && model.JustUnlockedALevel()) {
				Core.Singleton<Core.Popup>.Instance.Confirmation(
					Core.Popup.Type.Positive,
					"Challenge a Friend",
					"After each level, click <b>'Share'</b> to send your best phrase to a friend.",
					callback,
					"Share",
					container.ShareFromPopup,
					null,
					null,
					null
				);
			} else {
				// End of the chain; the caller's callback runs after every earlier step has
				// finished.
				callback();
			}
		}
	}
}
