/*
 * Screen header. Every frame it shows or hides the back and store buttons according to the screen
 * passed to SetScreen. It also turns an Escape key press into a back request sent to the screen
 * manager.
 */
using UnityEngine;
using Core;

namespace Views
{
  public class Header : MonoBehaviour
  {
    [SerializeField]
    bool canGoBack;

    [SerializeField]
    bool showStoreButton;

    [SerializeField]
    GameObject back;

    [SerializeField]
    GameObject store;

    Models.PhraseCrunchScreen screen;

    public void SetScreen(Models.PhraseCrunchScreen screen)
    {
      this.screen = screen;
    }

    public void GoBack()
    {
      Singleton<ScreenManager>.Instance.SendGoBackRequest();
    }

    public void Update()
    {
      var screenManager = Singleton<ScreenManager>.Instance;

      // SetScreen must be called before the first Update, or screen is null here.
      var screenCanGoBack = screen.CanGoBack();
      back.SetActive(screenCanGoBack);

      var screenShowsStoreButton = screen.ShowStoreButton();
      store.SetActive(screenShowsStoreButton);

      // Back is ignored while a screen transition runs or a popup is showing, even if the screen
      // allows it.
      if (screenCanGoBack
          && Input.GetKeyDown(KeyCode.Escape)
          && !screenManager.IsTransitioning()
          && !Singleton<Popup>.Instance.IsShowing())
      {
        GoBack();
      }
    }

    public bool CanGoBack()
    {
      // These return this header's inspector settings, not the current screen's values that Update
      // uses.
      return canGoBack;
    }

    public bool ShowStoreButton()
    {
      return showStoreButton;
    }
  }
}
