/*
 * Announces the weekly daily-challenge bonus while that bonus is active and the challenge can be
 * played, except on the reviewer test account.
 */
using Core;
using System;
using UnityEngine;
using Models;
using Views;

namespace Views
{
public class RecurringPopup7 : RecurringPopup
{
    [SerializeField]
    private MainMenu mainMenu;

    public override bool MustShow()
    {
        if (User.Instance.IsLoggedInToTestAccountForReviewers())
        {
            return false;
        }
        return DailyChallengeBonusData.Instance.IsWeeklyBonus() && mainMenu.CanPlayDailyChallenge();
    }

    public override void Show(Action callback)
    {
        // No threshold is persisted, so MustShow alone decides how often this popup appears.
        ShowPopup(callback);
    }

    private void ShowPopup(Action callback)
    {
        Popup.Instance.Alert(Popup.Type.Alert2, "WEEKLY BONUS", "Play a new theme every Sunday. Win up to 2 free lives!", callback,
                "Play", mainMenu.DailyChallenge, true);
    }

    protected override string PersistencePrefix()
    {
        return "recurring-popup-7-";
    }
}
}
