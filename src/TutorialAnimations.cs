/*
 * Each frame, tests this object's left offset against a window around each page, placed at minus
 * index times page width, and sets that page's Animator bools "go" and "come" to opposite values.
 */
using UnityEngine;

public class TutorialAnimations : MonoBehaviour {

    private RectTransform rect;
    public Animator[] screen;
    public RectTransform pageTransform;

	// Use this for initialization
	public void Start () 
    {
        rect = GetComponent<RectTransform>();         
	}
	
	// Update is called once per frame
	public void Update () 
    {
        float pageWidth = pageTransform.sizeDelta.x;
        int leftRightMargins = 827;
        // A page width of 1027 gives (1027 - 827) / 2 = 100.
        float cropLeftRight = (pageWidth - leftRightMargins) / 2;
        
        for (int i = 0; i < screen.Length; i++)
        {
            float screenLeft = -i * pageWidth;
            float screenRight = screenLeft + leftRightMargins + cropLeftRight;
            float screenLeftLimit = screenLeft - leftRightMargins - cropLeftRight;

            float recoffmin = rect.offsetMin.x;
            // Both ends of the window count as in view.
            bool isInView = ((recoffmin >= screenLeftLimit) && (recoffmin <= screenRight));
            screen[i].SetBool("go", isInView);
            screen[i].SetBool("come", !isInView);
        }            

	}
}
