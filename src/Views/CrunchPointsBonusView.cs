/*
 * Shows a positive popup announcing the Crunch Points limit once the bonus has been given;
 * otherwise runs callback at once.
 */
using Core;
using Models;
using System;
using UnityEngine;

namespace Views {
    public class CrunchPointsBonusView : Singleton<CrunchPointsBonusView> {
        [SerializeField] private PopupView view;

        public void Check(Action callback) {
            CrunchPointsBonus data = Singleton<CrunchPointsBonus>.Instance;
            if (data.HasGivenBonus()) {
                // The popup receives callback, so the flow continues through it.
                Singleton<Popup>.Instance.Show(
                    type: Popup.Type.Positive,
                    message: "You have reached " + Util.ToLocalizedString(data.Limit) + " total Crunch Points.",
                    callback: callback,
                    view: view);
            } else {
                callback();
            }
        }
    }
}
