/*
 * Level introduction that reminds the player that pressing CRUNCH earlier earns more points. It
 * applies only on level index 2 while user data says the reminder is unshown, and Show records it
 * as shown.
 */
using Core;
using Models;

namespace Views
{
    public class Level2Introduction : LevelIntroduction
    {
        public override bool MustShow()
        {
            return level.Index == 2 && !userData.WasLevel2ReminderPopupShown();
        }

        public override void Show(PopupView view)
        {
            Singleton<Popup>.Instance.Show(Popup.Type.Alert2, "Don't Forget", "The earlier you press <b>'CRUNCH'</b>, the more points you receive.", false, null, "I Got It!", Continue, string.Empty, null, view);
            userData.Level2ReminderPopupWasShown();
        }
    }
}
