/*
 * Tracks the crunch button's look and whether it accepts a crunch. Reset shows the normal graphic
 * at full opacity and locks the button, and MakeInteractable unlocks it. Crunch plays a sound,
 * swaps to the broken graphic and runs the shake before calling back. GrayOut fades it to a
 * quarter opacity and locks it again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Views
{
  public class CrunchPhraseButton : MonoBehaviour
  {
    [SerializeField] GameObject normal;
    [SerializeField] GameObject broken;
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] Shake shake;

    bool isInteractable;

    public void Reset()
    {
      Set(normal);
      canvasGroup.alpha = 1.0f;
      isInteractable = false;
    }

    void Set(GameObject shown)
    {
      // Passing normal or broken leaves exactly one of them active, and passing any other object
      // hides both.
      normal.SetActive(shown == normal);
      broken.SetActive(shown == broken);
    }

    public void Awake()
    {
      Reset();
    }

    public void MakeInteractable()
    {
      isInteractable = true;
    }

    public bool IsInteractable()
    {
      return isInteractable;
    }

    public void Crunch(Action callback)
    {
      Singleton<Models.SoundEffects>.Instance.PlayCrunchPhrase();
      Set(broken);
      StartCoroutine(shake.Run(callback));
    }

    public void GrayOut()
    {
      canvasGroup.alpha = 0.25f;
      isInteractable = false;
    }
  }
}
