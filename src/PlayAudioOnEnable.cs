/*
 * Plays an AudioSource each time the object is enabled, using audioObj or else this object.
 */
using UnityEngine;

public class PlayAudioOnEnable : MonoBehaviour
{
    public GameObject audioObj;
    AudioSource audioSource;

    public void OnEnable()
    {
        if (audioObj == null)
        {
            audioObj = gameObject;
        }
        if (audioSource == null)
        {
            audioSource = audioObj.GetComponent<AudioSource>();
        }

        // Skips playing when no AudioSource was found.
        if (audioSource != null){
            audioSource.Play();
        }
    }
}
