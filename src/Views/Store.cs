/*
 * Store panel that picks sale or regular content in Show, then runs that content's show and hide
 * animations. Purchases go through billing behind a processing popup; on success the lives are
 * recorded and the remove-ads section is hidden. Each share button tracks an event and awards
 * lives only while the free-lives label is visible. Shared hides that label, so later shares award
 * nothing until it is shown again.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Views
{
	public class Store : Core.Singleton<Store>
	{
		const string shareMessage = "Engage your brain with <appName>, the fast-paced word game! <userName>\n<appUrl>";
		const int livesToAwardForSharing = 3;

		[SerializeField]
		StoreContent contentRegular;
		[SerializeField]
		StoreContent contentSale;

		StoreContent content;

		Action callback;

		public void Show(Action callback = null)
		{
			this.callback = callback;

			if (Models.User.Instance.IsSalesDay())
			{
				content = contentSale;
			}
			else
			{
				content = contentRegular;
			}
			// The remove-ads section is shown only while the user has never purchased anything.
			content.RemoveAdsSection.SetActive(!Models.User.Data.HasPurchasedAnyItem());
			content.FreeLivesLabel.SetActive(ShouldOfferFreeLives());
			content.gameObject.SetActive(true);
			content.DoShowAnimation();
		}

		public void Hide()
		{
			// Show must have run first, because content is chosen there.
			content.DoHideAnimation(HideAnimationEnded);
		}

		void HideAnimationEnded()
		{
			content.gameObject.SetActive(false);
			if (callback != null)
			{
				// The field is cleared before the call, so a callback that calls Show again keeps
				// the callback it sets.
				var call = callback;
				callback = null;
				call();
			}
		}

		public void HideImmediately()
		{
			if (content != null)
			{
				content.gameObject.SetActive(false);
			}
		}

		public void Selected(StoreItem item)
		{
			Core.Popup.Instance.Processing();

			// The processing popup stays up until the success or failure handler hides it.
			Core.BillingManager.Instance.Purchase(item.Id(), () => { PurchaseSucceeded(item); }, PurchaseFailed);
		}

		void PurchaseSucceeded(StoreItem item)
		{
			Models.User.Data.PurchasedLives(item.Id(), item.Price(), item.AmountOfLives());
			content.RemoveAdsSection.SetActive(false);
			Models.User.Data.MarkAsPurchasedSomething();

			Core.Popup.Instance.Hide(() => { Core.Popup.Instance.Alert(Core.Popup.Type.Positive, null, "Thank you for\nyour purchase!"); Models.SoundEffects.Instance.PlayUseLife(); });
		}

		void PurchaseFailed(string error)
		{
			Core.Popup.Instance.Hide(() => { Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, "PURCHASE FAILED", "Purchase could not\nbe completed."); });
		}

		public void Facebook()
		{
			TapjoyUnity.Tapjoy.TrackEvent(null, "share-click", "store", "facebook");
			ShareView.Instance.ShareOnFacebook(shareMessage, Core.BranchIoManager.Instance.Url, LivesToAward(), Shared);
		}

		public void Twitter()
		{
			TapjoyUnity.Tapjoy.TrackEvent(null, "share-click", "store", "twitter");
			ShareView.Instance.ShareOnTwitter(shareMessage, Core.BranchIoManager.Instance.Url, LivesToAward(), Shared);
		}

		public void Sms()
		{
			TapjoyUnity.Tapjoy.TrackEvent(null, "share-click", "store", "text");
			ShareView.Instance.ShareWithDefaultMethod(shareMessage, null, Core.BranchIoManager.Instance.Url, null, Shared, null, LivesToAward());
		}

		void Shared()
		{
			Models.User.Data.SharedFromStoreOrInvitedPeople();
			content.FreeLivesLabel.SetActive(false);
		}

		int LivesToAward()
		{
			// For example, 3 lives while the free-lives label is shown and 0 otherwise.
			return content.FreeLivesLabel.activeSelf ? livesToAwardForSharing : 0;
		}

		public bool IsShowing()
		{
			return content != null && content.gameObject.activeSelf;
		}

		// 'sharedFromStore' gives lives
		// Show if it has been more than 30 days
		bool ShouldOfferFreeLives()
		{
			// For example, a last share 31 days ago gives TotalDays of 31, which is at least 30,
			// so the offer returns.
			DateTime currentDate = DateTime.Now.ToUniversalTime();
			return (!Models.User.Data.HasSharedFromStoreOrInvitedPeople() ||
				(currentDate.Subtract(Models.User.Data.DateSinceLastSharedFromStoreOrInvitedPeople()).TotalDays >= 30));
		}
	}
}
