/*
 * Shows or hides the heart object and sets the label to a plus sign followed by the given number,
 * which defaults to one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class HeartInPopup : MonoBehaviour
    {
        [SerializeField] private GameObject heart;
        [SerializeField] private Text number;

        public void Show(bool show, int number = 1)
        {
            heart.SetActive(show);
            this.number.text = "+" + number;
        }
    }
}
