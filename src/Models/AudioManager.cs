using Core;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// Mutes or unmutes all the game's audio.
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        public void SoundEnabled(bool enabled)
        {
            AudioListener.volume = enabled ? 1f : 0f;
        }
    }
}
