/*
 * Invites the user to share the app. A lives reward is offered only if they have no share or
 * invite on record, and the share callback records one.
 */
using Core;
using Models;
using System;
using UnityEngine;
using UI = UnityEngine.UI;

namespace Views
{
public class RecurringPopup2 : RecurringPopup
{
    private const int livesToAward = 3;

    [SerializeField]
    private PopupView popupView;

    public override bool MustShow()
    {
        if (User.Instance.IsLoggedInToTestAccountForReviewers())
        {
            return false;
        }
        return Logins >= GetInt("next-login-to-show", 2);
    }

    public override void Show(Action callback)
    {
        int count = GetInt("times-displayed", 0);
        count++;
        SetInt("times-displayed", count);
        // The spacing grows after the second showing: counts 1 and 2 wait 2 logins, while count 3
        // and later wait 3. For example, showing number 3 at login 10 sets the next one to 13.
        SetInt("next-login-to-show", Logins + (count < 3 ? 2 : 3));
        ShowPopup(callback);
    }

    private void ShowPopup(Action callback)
    {
        Popup.Instance.Show(Popup.Type.Alert2, null, null, false, callback, yesText : null, yesCallback : Share, noText : null, view : popupView);
    }

    private void Share()
    {
        TapjoyUnity.Tapjoy.TrackEvent(null, "share-click", "popup", "recurring");
        string message = "Add me on <appName>, the fast-paced word game! <userName>\n<appUrl>";
        // livesToAward is passed only while no share or invite is recorded; otherwise 0 is passed.
        ShareView.Instance.ShareWithDefaultMethod(message, null, BranchIoManager.Instance.Url, null, Shared, null, !User.Data.HasSharedFromStoreOrInvitedPeople() ? livesToAward : 0, false, null);
    }

    private void Shared()
    {
        User.Data.SharedFromStoreOrInvitedPeople();
    }

    protected override string PersistencePrefix()
    {
        return "recurring-popup-2-";
    }
}
}
