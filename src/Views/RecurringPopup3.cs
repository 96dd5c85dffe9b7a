/*
 * Prompts a signed-in user who has no buddy yet to add one, every second login, and pushes the
 * buddy screen when they accept.
 */
using Core;
using Models;
using System;
using UnityEngine;
using Views;

namespace Views
{
public class RecurringPopup3 : RecurringPopup
{
    [SerializeField]
    private PhraseCrunchScreen manageBuddiesScreen;

    public override bool MustShow()
    {
        if (User.Instance.IsLoggedInToTestAccountForReviewers())
        {
            return false;
        }
        return User.Instance.IsSignedIn() && !User.Data.HasAddedABuddy() &&
            Logins >= GetInt("next-login-to-show", 2);
    }

    public override void Show(Action callback)
    {
        // No display count is kept here; only the next login threshold moves forward by 2, so a
        // popup shown at login 4 next qualifies at 6.
        SetInt("next-login-to-show", Logins + 2);
        ShowPopup(callback);
    }

    private void ShowPopup(Action callback)
    {
        Popup.Instance.Alert(Popup.Type.Alert2, "CRUNCH BUDDIES", "Click the icon on the bottom right to view game stats and compare scores with buddies. Receive\n<b>3 free lives</b> for adding your\nfirst buddy.", callback,
                "Add Buddy", AddBuddy, true);
    }

    private void AddBuddy()
    {
        ScreenManager.Instance.Push(manageBuddiesScreen);
    }

    protected override string PersistencePrefix()
    {
        return "recurring-popup-3-";
    }
}
}
