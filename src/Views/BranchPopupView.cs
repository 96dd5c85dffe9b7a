/*
 * Converts pending share-link install credits into lives and announces them in an alert, at most
 * once per instance; when nothing is due it calls the callback directly.
 */
using System;
using UnityEngine;

namespace Views {
	public class BranchPopupView : MonoBehaviour {
		private const int livesPerInstall = 3;

		private bool isFirstRun = true;

		public bool MustShow() {
			return isFirstRun && Core.Singleton<Core.BranchIoManager>.Instance.Credits() > 0;
		}

		public void Check(Action callback) {
			if(MustShow()) {
				// Cleared before redeeming, so any later Check on this instance goes straight to
				// the callback.
				isFirstRun = false;

				var installs = Core.Singleton<Core.BranchIoManager>.Instance.RedeemAllCredits();
				// Example: 2 installs give 6 lives and the plural "friends".
				var livesAwarded = installs * livesPerInstall;
				Models.User.Data.AddLives(livesAwarded);
				Core.Singleton<Core.Popup>.Instance.Alert(
					Core.Popup.Type.Positive,
					"CONGRATS!",
					Core.Util.ToLocalizedString(installs) + " friend" + (installs > 1 ? "s" : string.Empty) + " installed Phrase Crunch through your share link!\n\nYou have been awarded <b>" + Core.Util.ToLocalizedString(livesAwarded) + " lives</b>!",
					callback,
					null,
					null,
					true);
			} else {
				callback();
			}
		}
	}
}
