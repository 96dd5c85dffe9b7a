/*
 * Offers a sale on infinite category swaps at most once every 30 days, while payments are possible
 * and the product is not owned; the reviewer test account sees it whenever payments work. The
 * last-shown date is stored in UTC and is reset each time the popup is shown.
 */
using Core;
using Models;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UI = UnityEngine.UI;

namespace Views
{
public class RecurringPopup5 : RecurringPopup
{
    private const string daysElapsedKey = "super-sale-recurring-popup-last-shown";

    public override bool MustShow()
    {
        if (!BillingManager.Instance.CanMakePayments())
        {
            return false;
        }
        if (User.Instance.IsLoggedInToTestAccountForReviewers())
        {
            return true;
        }
        DateTime dateNow = DateTime.Now.ToUniversalTime();
        if (!Exists("last-shown"))
        {
            // On the first check the date is seeded with now, so the 30-day wait starts from then
            // instead of the popup appearing at once.
            SetDate("last-shown", dateNow);
        }
        return !User.Data.HasPurchasedInfiniteCategorySwaps() && (dateNow.Subtract(GetDate("last-shown", dateNow)).TotalDays >= 30);
    }

    public override void Show(Action callback)
    {
        SetDate("last-shown", DateTime.Now.ToUniversalTime());
        ShowPopup(callback);
    }

    private void ShowPopup(Action callback)
    {
        Popup.Instance.Alert(Popup.Type.Alert2, "SUPER SALE!", "Purchase\n<b>Infinite category skips</b>\ntoday for 50% off!", callback,
                "Get Deal", () => GetDeal(callback), true);
    }

    private void GetDeal(Action callback)
    {
        Popup.Instance.Hide(() => {
            // The sale product id is used here, and both success and failure end with the same
            // callback after the purchase alert closes.
            InfiniteCategorySwaps.Instance.PurchaseInfiniteCategorySwaps("InfiniteCategorySwaps.Sale", callback, (string error) => {
                callback();
            });
        });
    }

    protected override string PersistencePrefix()
    {
        return "recurring-popup-5-";
    }
}
}
