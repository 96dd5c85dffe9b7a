/*
 * Fires the goFilled animator trigger on the next Update after the public flag is set, then clears
 * the flag.
 */
using UnityEngine;

public class StarGoFilled : MonoBehaviour
{

    Animator thisAnimator;
    public bool goFilled;

    void Awake()
    {
        thisAnimator = GetComponent<Animator>();
    }

    void Update()
    {
        if (goFilled)
        {
            thisAnimator.SetTrigger("goFilled");
            goFilled = false;
        }
    }
}
