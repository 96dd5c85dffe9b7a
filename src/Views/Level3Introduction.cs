/*
 * Level introduction explaining the silver and gold bonus underscores, applying only on level
 * index 3 while user data says popup 3 is unshown. Show records it as shown, and its Continue
 * button raises the base onContinue event.
 */
using Core;
using Models;

namespace Views
{
    public class Level3Introduction : LevelIntroduction
    {
        public override bool MustShow()
        {
            return level.Index == 3 && !userData.WasLevelIntroductionPopupShown(3);
        }

        public override void Show(PopupView view)
        {
            Singleton<Popup>.Instance.Show(Popup.Type.Alert2, "BONUS LETTERS", "Notice the <b><color=#C0C0C0>silver</color></b> and <b><color=#FFD700>gold</color></b> underscores? Solve these letters before they appear for\n<b><color=#C0C0C0>2x</color></b> and <b><color=#FFD700>3x</color></b> points!", false, null, "Continue", Continue, string.Empty, null, view);
            userData.LevelIntroductionPopupWasShown(3);
        }
    }
}
