/*
 * Shows a help popup when enabled, using the title, message, tutorial flag and next screen stored
 * by Initialize, so Initialize must run before the screen is enabled. The popup button reads
 * "Begin Tutorial" or "Continue". Pressing it pushes either the tutorial, after passing it the
 * next screen, or the next screen directly.
 */
using Core;
using Models;

namespace Views
{
    public class Introduction : PhraseCrunchScreen
    {
        [UnityEngine.SerializeField] private Tutorial tutorialScreen = null;

        private string title;
        private string message;
        private bool showTutorial;
        private PhraseCrunchScreen nextScreen;

        public void Initialize(string title, string message, bool showTutorial, PhraseCrunchScreen nextScreen)
        {
            this.title = title;
            this.message = message;
            this.showTutorial = showTutorial;
            this.nextScreen = nextScreen;
        }

        public void OnEnable()
        {
            popup.Alert(Popup.Type.Help, title, message, null, showTutorial ? "Begin Tutorial" : "Continue", GoToNextScreen);
        }

        private void GoToNextScreen()
        {
            PhraseCrunchScreen screenToGo = showTutorial ? tutorialScreen : nextScreen;

            if(showTutorial)
                tutorialScreen.SetUp(true, nextScreen);
            
            screens.Push(screenToGo);
        }
    }
}
