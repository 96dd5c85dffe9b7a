/*
 * Keeps the ordered list of recurring popups; ShowFirst shows the earliest one whose MustShow
 * passes. First throws when none qualify, so MustShowAny is the guard to call first. Some MustShow
 * checks write stored state, and ShowFirst evaluates them again.
 */
using Core;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Views
{
public class RecurringPopups : Singleton<RecurringPopups>
{
    [SerializeField]
    private List<RecurringPopup> popups;

    public bool MustShowAny()
    {
        return popups.Any(popup => popup.MustShow());
    }

    public void ShowFirst(Action callback)
    {
        popups.First(popup => popup.MustShow()).Show(callback);
    }

    public int Logins {
        get {
            return User.Data.LoginCount();
        }
    }
}
}
