/*
 * Level introduction about pink underscores slowing the timer. It applies only on level index 7
 * while user data says popup 7 is unshown, and Show records it as shown after opening.
 */
using Core;
using Models;

namespace Views
{
    public class Level7Introduction : LevelIntroduction
    {
        public override bool MustShow()
        {
            return level.Index == 7 && !userData.WasLevelIntroductionPopupShown(7);
        }

        public override void Show(PopupView view)
        {
            Singleton<Popup>.Instance.Show(Popup.Type.Alert2, "TAKE IT SLOW", "Letters that appear on <b><color=#FF69B4>pink</color></b> underscores will slow the timer.", false, null, "Continue", Continue, string.Empty, null, view);
            userData.LevelIntroductionPopupWasShown(7);
        }
    }
}
