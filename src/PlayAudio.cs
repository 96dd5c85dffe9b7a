/*
 * Plays the AudioSource found on audioObj, or on this object if none is assigned, when AudioPlay
 * is called.
 */
using UnityEngine;

public class PlayAudio : MonoBehaviour
{
    public GameObject audioObj;
    AudioSource audioSource;

    void Start()
    {
        if (audioObj == null)
        {
            audioObj = gameObject;
        }

        audioSource = audioObj.GetComponent<AudioSource>();
    }

    public void AudioPlay()
    {
        audioSource.Play();
    }
}
