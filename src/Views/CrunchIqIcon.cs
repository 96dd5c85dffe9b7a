/*
 * Shows the rounded CrunchIQ points on the icon, refreshed on each enable, and pushes the crunch
 * IQ screen when pressed.
 */
using Core;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Views {
    public class CrunchIqIcon : MonoBehaviour {
        [SerializeField] private Text number;
        [SerializeField] private PhraseCrunchScreen crunchIqScreen;

        public void OnEnable() {
            number.text = Singleton<Models.CrunchIQ>.Instance.RoundedPoints.ToString();
        }

        public void Pressed() {
            Singleton<ScreenManager>.Instance.Push(crunchIqScreen);
        }
    }
}
