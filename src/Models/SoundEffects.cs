/*
 * Plays fixed sound effects through AudioSource components assigned in the Unity inspector, one
 * source per effect. Calling a play method while its clip is already playing restarts the clip,
 * and only tick-tock has a stop method.
 */
using Core;
using UnityEngine;

namespace Models
{
  public class SoundEffects : Singleton<SoundEffects>
  {
    public void PlayButtonTap()
    {
      buttonTap.Play();
    }

    public void PlayCrunchPhrase()
    {
      crunchPhrase.Play();
    }

    public void PlayTickTock()
    {
      tickTock.Play();
    }

    public void PlayTypeLetter()
    {
      typeLetter.Play();
    }

    public void PlayUseLife()
    {
      useLife.Play();
    }

    public void StopTickTock()
    {
      tickTock.Stop();
    }

    #region Private

    [SerializeField]
    private AudioSource buttonTap;

    [SerializeField]
    private AudioSource crunchPhrase;

    [SerializeField]
    private AudioSource tickTock;

    [SerializeField]
    private AudioSource typeLetter;

    [SerializeField]
    private AudioSource useLife;

    #endregion
  }
}
