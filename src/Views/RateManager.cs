/*
 * Runs the rate-the-app and feedback popup flows. The caller's callback is kept in a field and
 * cleared by CallCallback, so it runs at most once per flow. The enjoyment question branches to
 * either a review request or a feedback request. Rating opens the store page; the first rating
 * adds a life, and each submitted feedback adds one too. A session flag is set when a review is
 * requested and reset when the app resumes, so callers can avoid asking twice in one session.
 */
using Core;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Models;
using VoxelBusters.NativePlugins;

namespace Views
{
	public class RateManager : Singleton<RateManager>
	{
		private const int livesToGiveForFeedback = 1;

		[SerializeField]
		private string iOSAppId;

		[SerializeField]
		private string androidAppId;

		[SerializeField]
		private PopupView ratePopupView;

		[SerializeField]
		private PopupView reviewPopupView;

		[SerializeField]
		private PopupView reviewPopupViewV2;

		[SerializeField]
		private PopupView feedbackPopupView;

		private System.Action callback;

		private UserData userData;

		private bool wasAskedToRateThisSession;

		public void Awake ()
		{
			this.userData = User.Data;
			this.wasAskedToRateThisSession = false;
		}

		public bool HasRatedYet()
		{
			return this.userData.HasRatedApp();
		}

		public void AskUserToRateApp(System.Action callback)
		{
		    AskUserToReview(callback, this.reviewPopupViewV2);
		}

		public void AskUserIfTheyEnjoyTheApp(System.Action callback)
		{
			Popup.Instance.Show(Popup.Type.Alert2, null, null, false, null, null, yesCallback : delegate {
			    Tapjoy.TrackEvent("enjoying-the-game-clicked-yes");
				this.AskUserToReview(callback, this.reviewPopupView);
			}, noText : null, noCallback : delegate {
			    Tapjoy.TrackEvent("enjoying-the-game-clicked-no");
				// Stored here because AskUserForFeedback takes no parameters; its buttons reach
				// the caller through CallCallback.
				this.callback = callback;
				this.AskUserForFeedback();
			}, view : this.ratePopupView);
		}

		private void AskUserToReview(System.Action callback, PopupView popupView)
		{
			this.callback = callback;
			this.JustAskedToRateThisSession();
			// Records the prompt in the user's data, separate from the per-session flag set just
			// above.
			this.userData.AskedToRateApp();
			Tapjoy.TrackEvent("rate-popup-show");
            popupView.GetComponent<RateHeart>().Enable(true);
			Popup.Instance.Show(Popup.Type.Positive, null, null, false, null, null, delegate {
				Tapjoy.TrackEvent("rate-popup-button-yes");
				this.Rate("Pop Up");
			}, null, delegate {
				Tapjoy.TrackEvent("rate-popup-button-later");
				this.CallCallback();
			}, popupView);
		}

		private void AskUserForFeedback()
		{
			Popup.Instance.Show(Popup.Type.Positive, null, null, false, null, null, delegate {
				ContactSupport.Instance.Show(this.UserGaveFeedback);
			}, null, delegate {
				this.CallCallback();
			}, this.feedbackPopupView);
		}

		private void UserGaveFeedback()
		{
			this.userData.AddLives(RateManager.livesToGiveForFeedback);
			Popup.Instance.Alert(Popup.Type.Positive, "THANK YOU!", "You have been awarded with\n<b>" + RateManager.livesToGiveForFeedback + " lives</b>!", delegate {
				this.CallCallback();
			}, showCancel : true);
		}

		private void CallCallback()
		{
			if (this.callback != null)
			{
				// The field is cleared before the call, so a callback that starts another flow can
				// store its own callback without it being wiped. A repeated CallCallback does
				// nothing.
				System.Action callback = this.callback;
				this.callback = null;
				callback();
			}
		}

		public void Rate(string source)
		{
			NPBinding.Utility.OpenStoreLink(PlatformID.IOS(iOSAppId), PlatformID.Android(androidAppId));
			// The reward path follows straight after the store link is opened, with no result
			// coming back from the store.
			this.RateSucceeded(source);
		}

		private void RateSucceeded(string source)
		{
			if (!this.userData.HasRatedApp())
			{
				this.userData.RatedApp();
				this.userData.AddLives(RateManager.livesToGiveForFeedback);
				Popup.Instance.Alert(Popup.Type.Positive, "THANK YOU!", "You have been awarded with\n<b>a life</b>!", delegate {
					this.TrackEvent(source);
					this.CallCallback();
				}, showCancel : true);
			}
			else
			{
				this.TrackEvent(source);
				this.CallCallback();
			}
		}

		private void TrackEvent(string source)
		{
			Tapjoy.TrackEvent(null, "rate-app", source, null);
		}

		public void OnApplicationPause(bool isPaused)
		{
		    // Resuming from pause counts as a new session, so the flag is reset on resume only,
		    // not on pause.
		    if (!isPaused)
		    {
                this.wasAskedToRateThisSession = false;
		    }
		}

		public void JustAskedToRateThisSession()
		{
		    this.wasAskedToRateThisSession = true;
		}

		public bool WasAskedToRateThisSession()
		{
		    return this.wasAskedToRateThisSession;
		}
	}
}
