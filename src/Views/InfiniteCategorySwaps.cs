/*
 * Runs the purchase flow for infinite category swaps. A confirmation popup shows the localized
 * price, and accepting it starts a billing purchase behind a processing popup. When billing
 * reports back, the processing popup is hidden and a thank-you or failure alert is shown. The
 * caller's success or failure callback runs only after that alert is dismissed.
 */
using Core;
using Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Views;

namespace Views
{
	public class InfiniteCategorySwaps : Singleton<InfiniteCategorySwaps>
	{
		public void AskToPurchase(System.Action onCancel, System.Action onSuccess, System.Action<string> onFailure, string message, PopupView view = null)
		{
			Popup.Instance.Confirmation(Popup.Type.BigFontSize, null, message, onCancel, BillingManager.Instance.LocalizedPriceFor("InfiniteCategorySwaps"), () => {
				PurchaseInfiniteCategorySwaps("InfiniteCategorySwaps", onSuccess, onFailure);
			}, view : view);
		}

		/// <summary>
		/// The product id is a parameter so that other products, such as the sale id used by the
		/// recurring popups, go through the same processing and alert flow.
		/// </summary>
		public void PurchaseInfiniteCategorySwaps(string id, System.Action onSuccess, System.Action<string> onFailure)
		{
			Popup.Instance.Processing();
			BillingManager.Instance.Purchase(id, () => {
				PurchasedInfiniteCategorySwaps(id, onSuccess);
			}, (string error) => {
				PurchaseInfiniteCategorySwapsFailed(error, onFailure);
			});
		}

		private void PurchasedInfiniteCategorySwaps(string id, System.Action callback)
		{
			Popup.Instance.Hide(() => {
				Popup.Instance.Alert(Popup.Type.Positive, "THANK YOU!", "You can now adjust categories in <b>Settings</b>.", () => {
					callback();
				}, showCancel : true);
			});
		}

		private void PurchaseInfiniteCategorySwapsFailed(string error, System.Action<string> callback)
		{
			Popup.Instance.Hide(() => {
				Popup.Instance.Alert(Popup.Type.Alert1, "PURCHASE FAILED", "Purchase could not\nbe completed.", () => {
					callback(error);
				}, showCancel : true);
			});
		}
	}
}
