/*
 * Runs callback at once, unless the user's data flags a newly reached Crunch IQ range. In that
 * case it clears the flag, shows an alert naming the new range, and runs callback from that alert.
 */
using System;
using Core;
using Models;

namespace Views
{
  public class CrunchIqNewRangePopupView : Singleton<CrunchIqNewRangePopupView>
  {
    public void Check(Action callback)
    {
      if (MustShow())
      {
        Show(callback);
      }
      else
      {
        callback();
      }
    }

    bool MustShow()
    {
      return User.Data.WasNewCrunchIqRangeReached();
    }

    void Show(Action callback)
    {
      // Cleared before the alert is shown, so each newly reached range is announced once.
      User.Data.DeleteNewCrunchIqRangeReachedFlag();
      Singleton<Popup>.Instance.Alert(Popup.Type.SmallFontSize, "Brainy!", "Your Crunch IQ has increased!\n\nYou are now a\n<b>" + Singleton<Models.CrunchIQ>.Instance.Range() + "</b>.", callback, delay: true);
    }
  }
}
