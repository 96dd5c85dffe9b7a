/*
 * Fires the Play trigger on the explosion object's Animator, which is looked up once in Awake.
 */
using UnityEngine;

public class PlayExplosion : MonoBehaviour
{
    public GameObject explosion;
    Animator explosionAnimator;

    void Awake()
    {
        explosionAnimator = explosion.GetComponent<Animator>();
    }

    public void AnimationPlay()
    {
        explosionAnimator.SetTrigger("Play");
    }
}
