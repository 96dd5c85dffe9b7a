/*
 * Shows the free-life bonus popup through the serialized popupView when FreeLifeBonus says one is
 * due, and otherwise continues at once. One of the popup's actions calls GetLife, which gives the
 * life and then runs callback.
 */
using System;
using Core;
using Models;

namespace Views
{
  public class FreeLifeBonusView : Singleton<FreeLifeBonusView>
  {
    [UnityEngine.SerializeField]
    PopupView popupView;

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

    public bool MustShow()
    {
      return Singleton<FreeLifeBonus>.Instance.MustGive();
    }

    void Show(Action callback)
    {
      Singleton<Popup>.Instance.Show(Popup.Type.Alert2, null, null, false, null, string.Empty, () => GetLife(callback), string.Empty, null, popupView);
    }

    void GetLife(Action callback)
    {
      // Give runs before callback, so whatever follows already sees the added life.
      Singleton<FreeLifeBonus>.Instance.Give();
      callback();
    }
  }
}
