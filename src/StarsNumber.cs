/*
 * Passes starsNumber to the Animator's StarsInt parameter each time the object is enabled.
 */
using UnityEngine;

public class StarsNumber : MonoBehaviour
{
    Animator thisAnimator;
    public int starsNumber;

    void Awake()
    {
        thisAnimator = GetComponent<Animator>();
    }

    void OnEnable()
    {
        thisAnimator.SetInteger("StarsInt", starsNumber);
    }
}
