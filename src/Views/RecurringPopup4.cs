/*
 * Asks a user who is not signed in to create a username, every second login, and opens the sign-in
 * options screen when they accept.
 */
using Core;
using Models;
using System;
using UnityEngine;

namespace Views
{
public class RecurringPopup4 : RecurringPopup
{
    [SerializeField]
    private SignInOptions signInOptionsScreen;

    public override bool MustShow()
    {
        if (User.Instance.IsLoggedInToTestAccountForReviewers())
        {
            return false;
        }
        return !User.Instance.IsSignedIn() && Logins >= GetInt("next-login-to-show", 2);
    }

    public override void Show(Action callback)
    {
        // Each showing pushes the threshold 2 logins ahead, so a popup shown at login 3 next
        // qualifies at 5.
        SetInt("next-login-to-show", Logins + 2);
        ShowPopup(callback);
    }

    private void ShowPopup(Action callback)
    {
        Popup.Instance.Alert(Popup.Type.Alert2, "CREATE A USERNAME", "Unlock <b>Crunch Buddies</b> and sync your progress\nacross devices.", callback,
                "Create Username", CreateAccount, true);
    }

    private void CreateAccount()
    {
        User.Instance.SignOut();
        // This is configured before Push so the setting is already in place when the screen is
        // shown.
        signInOptionsScreen.ShowPlayAsGuestOnEnable(false);
        ScreenManager.Instance.Push(signInOptionsScreen);
    }

    protected override string PersistencePrefix()
    {
        return "recurring-popup-4-";
    }
}
}
