/*
 * Picks a random mask sprite for the shimmer image, avoiding immediate repeats.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeShimmerMask : MonoBehaviour
{
    public Image shimmer;
    public Sprite[] masks;
    int maskInt;
    int prevMaskInt;

    public void ChangMask()
    {
        // Integer Range excludes 4, so this yields 0 to 3; a repeat is bumped to the next index.
        maskInt = Random.Range(0, 4);
        if (prevMaskInt == maskInt)
        {
            maskInt += 1;
        }
        shimmer.sprite = masks[maskInt];
        prevMaskInt = maskInt;
    }

}
