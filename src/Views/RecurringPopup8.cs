/*
 * One-time popup that grants a life, eligible once the app has run at least twice.
 */
using Core;
using Models;
using System;
using SecPlayerPrefs;
using UnityEngine;
using UI = UnityEngine.UI;

namespace Views
{
public class RecurringPopup8 : RecurringPopup
{
    /// <summary>
    /// Read and written directly under this key rather than through the base helpers, so it is
    /// neither prefixed nor made user-specific.
    /// </summary>
    private const string key = "recurring-popup-8-shown";

    [SerializeField]
    private PopupView view;

    public override bool MustShow()
    {
        return AppRunsCounter.Instance.Value >= 2 && !SecurePlayerPrefs.GetBool(key, false);
    }

    public override void Show(Action callback)
    {
        ShowPopup(callback);
    }

    private void ShowPopup(Action callback)
    {
        Popup.Instance.Show(Popup.Type.Alert2, null, null, false, callback, yesText : string.Empty, yesCallback : GetLife, noText : string.Empty, view : view);
    }

    private void GetLife()
    {
        User.Data.AddLives(1);
        // The flag is set only when the life is taken, so dismissing the popup leaves it eligible
        // on later checks.
        SecurePlayerPrefs.SetBool(key, true);
        SecurePlayerPrefs.Save();
    }

    protected override string PersistencePrefix()
    {
        return "recurring-popup-8-";
    }
}
}
