/*
 * Drives the main menu's background, explosion, electricity and particle effects. The punching
 * intro plays in full only on the first enable after Awake or after PlayAnimationFromStartOnEnable
 * is called, and only when no popup is about to appear; every other enable jumps straight to the
 * idle state. Update hides the electricity whenever a screen transition, the store or a popup is
 * active.
 */
using Core;
using UnityEngine;

namespace Views
{
    public class MainMenuAnimation : MonoBehaviour
    {
        [SerializeField] private MainMenu mainMenu;
        [SerializeField] private Animator backgroundAnimator;
        [SerializeField] private Animator explosionAnimator;
        [SerializeField] private GameObject electricity;
        [SerializeField] private GameObject particles;

        private bool playAnimationFromStartOnEnable;


        public void Awake()
        {
            playAnimationFromStartOnEnable = true;
        }

        public void OnEnable()
        {
            electricity.SetActive(true);
            explosionAnimator.gameObject.SetActive(true);
            particles.SetActive(true);

            // The intro is skipped on repeat visits and when a login popup would cover the menu
            // anyway.
            if (!playAnimationFromStartOnEnable || mainMenu.WillShowAPopup())
            {
                StopPunchingAnimation();
            }
            // The flag is consumed here, so later enables skip the intro until it is requested
            // again.
            playAnimationFromStartOnEnable = false;
        }

        public void PlayAnimationFromStartOnEnable()
        {
            playAnimationFromStartOnEnable = true;
        }

        private void StopPunchingAnimation()
        {
            backgroundAnimator.Play("Main_menu_background_IDLE", 0, 0);
            // A normalized time of 1 jumps the explosion to its last frame instead of replaying
            // it.
            explosionAnimator.Play("C4D Animation Take", 0, 1);
            particles.SetActive(false);
        }

        public void TransitionOutStarted()
        {
            backgroundAnimator.Stop();
            explosionAnimator.Stop();
            electricity.SetActive(false);
            explosionAnimator.gameObject.SetActive(false);
            particles.SetActive(false);

            // Stops any coroutines still running on this component, so none of them touch the menu
            // after it starts leaving.
            StopAllCoroutines();
        }

        public void Update()
        {
            // Evaluated every frame, so the electricity comes back on by itself once the
            // transition, store or popup has finished.
            electricity.SetActive(!ScreenManager.Instance.IsTransitioning() && !Store.Instance.IsShowing() && !Popup.Instance.IsShowing());
        }
    }
}
