/*
 * Paged tutorial screen built on a horizontal scroll snap. It ends when the user reaches the last
 * page, taps on the second-to-last page, or presses play. Ending pushes the next screen if SetUp
 * gave one, and otherwise pops back. SetUp must come before the screen is enabled, since OnEnable
 * reads showPlayButton.
 */
using UnityEngine;
using Core;
using Models;
using TapjoyUnity;
using UnityEngine.UI.Extensions;

namespace Views
{
  public class Tutorial : PhraseCrunchScreen
  {
    const float scrollDetectionThreshold = 1;
    /// <summary>
    /// Arriving at index 5 ends the tutorial, so tapping ends it one page earlier, at index 4.
    /// </summary>
    const int lastPageIndex = 5;

    [SerializeField]
    HorizontalScrollSnap scrollSnap;

    [SerializeField]
    GameObject playButton;

    bool showPlayButton;
    PhraseCrunchScreen nextScreen;

    public void SetUp(bool showPlayButton, PhraseCrunchScreen nextScreen = null)
    {
      this.showPlayButton = showPlayButton;
      this.nextScreen = nextScreen;
    }

    void OnEnable()
    {
      Tapjoy.TrackEvent("tutorial-started");
      // Every showing starts from the first page.
      scrollSnap.Reset();
      scrollSnap.onClick += Clicked;
      scrollSnap.onChangeScreen += ScreenChanged;
      playButton.SetActive(showPlayButton);
    }

    void OnDisable()
    {
      scrollSnap.onClick -= Clicked;
      scrollSnap.onChangeScreen -= ScreenChanged;
    }

    void ScreenChanged(int index)
    {
      if (index == lastPageIndex)
      {
        End();
      }
    }

    void End()
    {
      Tapjoy.TrackEvent("tutorial-completed");

      if (nextScreen != null)
      {
        screens.Push(nextScreen);
      }
      else
      {
        screens.Pop();
      }
    }

    public void PlayPressed()
    {
      End();
    }

    public void Previous()
    {
      scrollSnap.PreviousScreen();
    }

    public void Next()
    {
      scrollSnap.NextScreen();
    }

    void Clicked()
    {
      // Taps during a scroll beyond the threshold are ignored, so a swipe does not also count as a
      // tap.
      if (!scrollSnap.IsScrolling(scrollDetectionThreshold))
      {
        if (scrollSnap.CurrentScreen() == lastPageIndex - 1)
        {
          End();
        }
        else
        {
          Next();
        }
      }
    }
  }
}
