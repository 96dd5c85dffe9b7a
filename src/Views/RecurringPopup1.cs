/*
 * Offers the daily challenge every second login while the challenge can be played, and persists
 * the next eligible login count and a display counter.
 */
using Core;
using Models;
using System;
using UnityEngine;
using Views;

namespace Views
{
public class RecurringPopup1 : RecurringPopup
{
    [SerializeField]
    private MainMenu mainMenu;

    public override bool MustShow()
    {
        if (User.Instance.IsLoggedInToTestAccountForReviewers())
        {
            return false;
        }
        // With the default of 2, the popup first qualifies at 2 logins. Each showing sets the
        // threshold to the current logins plus 2, so a popup shown at login 5 next qualifies at 7.
        return Logins >= GetInt("next-login-to-show", 2) && mainMenu.CanPlayDailyChallenge();
    }

    public override void Show(Action callback)
    {
        int count = GetInt("times-displayed", 0);
        count++;
        SetInt("times-displayed", count);
        SetInt("next-login-to-show", Logins + 2);
        ShowPopup(callback);
    }

    private void ShowPopup(Action callback)
    {
        Popup.Instance.Alert(Popup.Type.Alert2, "DAILY CHALLENGE", "Are you up for a challenge?\nWin and receive a <b>free life</b>.", callback,
                "Play", mainMenu.DailyChallenge, showCancel : true);
    }

    protected override string PersistencePrefix()
    {
        return "recurring-popup-1-";
    }
}
}
