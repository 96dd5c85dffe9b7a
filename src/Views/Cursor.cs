/*
 * Blinks a cursor by flipping its image's active state on each tick of a repeating timer. Blink
 * turns on both the cursor object and the image before starting, and StopBlink stops the timer and
 * hides the whole object.
 */
using UnityEngine;

namespace Views
{
  public class Cursor : MonoBehaviour
  {
    [SerializeField] GameObject image;
    [SerializeField] Core.Timer timer;
    [SerializeField] float blinkingInterval = 0.4f;

    public void Blink()
    {
      gameObject.SetActive(true);
      image.SetActive(true);
      timer.Initialize(blinkingInterval, null, -1, Tick);
      timer.Run();
    }

    public void StopBlink()
    {
      timer.Stop();
      gameObject.SetActive(false);
    }

    void Tick()
    {
      // Each tick inverts the image's own active flag, so the blink always starts from visible
      // after Blink.
      image.SetActive(!image.activeSelf);
    }

    public void Pause()
    {
      timer.Pause();
    }

    public void Resume()
    {
      timer.Resume();
    }
  }
}
