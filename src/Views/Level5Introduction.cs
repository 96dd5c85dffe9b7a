/*
 * Level introduction warning that black underscores speed up the timer. It applies only on level
 * index 5 while user data says popup 5 is unshown, and Show records it as shown.
 */
using Core;
using Models;

namespace Views
{
    public class Level5Introduction : LevelIntroduction
    {
        public override bool MustShow()
        {
            return level.Index == 5 && !userData.WasLevelIntroductionPopupShown(5);
        }

        public override void Show(PopupView view)
        {
            Singleton<Popup>.Instance.Show(Popup.Type.Alert2, "WATCH OUT", "If a letter appears on a <b><color=#000000>black</color></b> underscore, the timer will increase in speed.", false, null, "Continue", Continue, string.Empty, null, view);
            userData.LevelIntroductionPopupWasShown(5);
        }
    }
}
