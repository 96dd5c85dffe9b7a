/*
 * Runs the first level introduction whose MustShow is true: it activates that introduction's title
 * object and lets it open its popup in the shared popup view. Awake wires every introduction's
 * continue event to push the configured next screen. MustShow lets callers check beforehand
 * whether any introduction applies. OnEnable needs at least one match, because First throws when
 * none is found.
 */
using UnityEngine;
using System.Linq;
using Core;
using Models;

namespace Views
{
    public class LevelCrunchIntroduction : PhraseCrunchScreen
    {
        [SerializeField] private PopupView popupView = null;

        [SerializeField] private Core.Screen nextScreen = null;

        [SerializeField] private System.Collections.Generic.List<LevelIntroduction> introductions = null;
        [SerializeField] private System.Collections.Generic.List<GameObject> titles = null;

        public void Awake()
        {
            foreach(var intro in introductions)
            {
                intro.onContinue += Continue;
            }
        }

        public void OnEnable()
        {
            // The order of the introductions list decides which one is used when several apply.
            var nextIntro = introductions.First(i => i.MustShow());

            //Activar el titulo que corresponde a la introduccion

            foreach (var title in titles)
            {
                // Only the title object belonging to the chosen introduction stays active; all the
                // others are switched off.
                title.SetActive(title == nextIntro.Title);
            }

            // Iniciar la introduccion
            nextIntro.Show(popupView);
        }

        public bool MustShow()
        {
            return introductions.Any(introduction => introduction.MustShow());
        }

        private void Continue()
        {
            screens.Push(nextScreen);
        }
    }
}
