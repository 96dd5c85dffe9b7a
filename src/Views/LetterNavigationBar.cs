/*
 * Scrolls the contact list to a letter while the primary mouse button is held down. Scrolling
 * starts only after a press on the bar, so merely hovering over letters never scrolls.
 */
using UnityEngine;

namespace Views
{
    public class LetterNavigationBar : MonoBehaviour
    {
        [SerializeField] private ContactItems items;

        private bool detect;


        //Unity
        public void OnEnable()
        {
            detect = false;
        }


        //Event handlers
        public void PointerEnter(string letter)
        {
            Check(letter);
        }

        public void PointerDown(string letter)
        {
            detect = true;
            Check(letter);
        }
        
        private void Check(string letter)
        {
            // PointerEnter fires on hover as well, so both checks are needed: detect proves the
            // drag began on the bar, and the button test stops scrolling if PointerUp was missed.
            if (detect && Input.GetMouseButton(0))
            {
                items.ScrollTo(letter);
            }
        }

        public void PointerUp()
        {
            detect = false;
        }
    }
}
