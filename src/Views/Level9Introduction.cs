/*
 * Level introduction about striped underscores whose letters flash and disappear. It applies only
 * on level index 9 while user data says popup 9 is unshown, and Show records it as shown.
 */
using Core;
using Models;

namespace Views
{
    public class Level9Introduction : LevelIntroduction
    {
        public override bool MustShow()
        {
            return level.Index == 9 && !userData.WasLevelIntroductionPopupShown(9);
        }

        public override void Show(PopupView view)
        {
            Singleton<Popup>.Instance.Show(Popup.Type.Alert2, "BEWARE", "Letters that appear on striped <b><color=#FFFFFF>white</color></b> and <b><color=#101010>black</color></b> underscores will flash and then disappear.", false, null, "Continue", Continue, string.Empty, null, view);
            userData.LevelIntroductionPopupWasShown(9);
        }
    }
}
