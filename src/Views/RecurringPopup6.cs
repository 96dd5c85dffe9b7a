/*
 * Advertises a bonus category that comes with the infinite skips purchase, every third login, to
 * users who can pay and do not own the product yet.
 */
using Core;
using Models;
using System;
using UnityEngine;

namespace Views
{
public class RecurringPopup6 : RecurringPopup
{
    public override bool MustShow()
    {
        if (!BillingManager.Instance.CanMakePayments() || User.Instance.IsLoggedInToTestAccountForReviewers())
        {
            return false;
        }
        // With the default of 3, the popup first qualifies at 3 logins; a showing at login 7 moves
        // the threshold to 10.
        return !User.Data.HasPurchasedInfiniteCategorySwaps() && Logins >= GetInt("next-login-to-show", 3);
    }

    public override void Show(Action callback)
    {
        SetInt("next-login-to-show", Logins + 3);
        ShowPopup(callback);
    }

    private void ShowPopup(Action callback)
    {
        Popup.Instance.Alert(Popup.Type.Alert2, "BONUS CATEGORY", "Purchase infinite skips and receive\nthe bonus category <b>'Brands'</b>.\n\nDon't forget, any purchase\nremoves ads!", callback,
                "Get this Deal", () => GetDeal(callback), true);
    }

    private void GetDeal(Action callback)
    {
        // The alert is hidden before the purchase shows its processing popup; success and failure
        // both finish with the caller's callback.
        Popup.Instance.Hide(() => {
            InfiniteCategorySwaps.Instance.PurchaseInfiniteCategorySwaps("InfiniteCategorySwaps.Sale", callback, (string error) => {
                callback();
            });
        });
    }

    protected override string PersistencePrefix()
    {
        return "recurring-popup-6-";
    }
}
}
