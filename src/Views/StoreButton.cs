/*
 * Store button showing the current lives count. When billing can take payments, it shows a plus
 * heart and an enabled button. While enabled it listens to livesUpdated to keep the count current.
 * Tapping it tells the current screen that the store is opening, and again when it closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Models;

namespace Views
{
  public class StoreButton : MonoBehaviour
  {
    [SerializeField]
    GameObject heartWithPlus;

    [SerializeField]
    GameObject heartWithoutPlus;

    [SerializeField]
    Text lives;

    [SerializeField]
    Button button;

    public void OnEnable()
    {
      var storeIsAvailable = Singleton<BillingManager>.Instance.CanMakePayments();
      heartWithPlus.SetActive(storeIsAvailable);
      heartWithoutPlus.SetActive(!storeIsAvailable);
      button.interactable = storeIsAvailable;

      lives.text = User.Data.Lives().ToString();
      // Each enable adds a handler, so the matching removal in OnDisable keeps handlers from
      // piling up.
      User.Data.livesUpdated += LivesUpdated;
    }

    public void OnDisable()
    {
      // Unsubscribes only while the User singleton still exists.
      if (Singleton<User>.HasInstance())
      {
        User.Data.livesUpdated -= LivesUpdated;
      }
    }

    public void Tapped()
    {
      ((Models.PhraseCrunchScreen)Singleton<ScreenManager>.Instance.CurrentScreen()).OnShowStore();
      // The close callback looks up the current screen at close time, not the one that was current
      // when the store opened.
      Singleton<Store>.Instance.Show(() => ((Models.PhraseCrunchScreen)Singleton<ScreenManager>.Instance.CurrentScreen()).OnHideStore());
    }

    void LivesUpdated(int lives)
    {
      this.lives.text = lives.ToString();
    }
  }
}
