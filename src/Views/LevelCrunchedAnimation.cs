/*
 * Holds the animators of the level-won screen and can jump each one to the end of its idle state,
 * so the screen appears fully settled without replaying its entrance.
 */
using UnityEngine;

namespace Views
{
    public class LevelCrunchedAnimation : MonoBehaviour
    {
        [SerializeField] private Animator backgroundAnimator = null;
        [SerializeField] private Animator bannerAnimator = null;
        [SerializeField] private Animator titleAnimator = null;
        [SerializeField] private Animator starsAnimator = null;
        [SerializeField] private Animator star1Animator = null;
        [SerializeField] private Animator star2Animator = null;
        [SerializeField] private Animator star3Animator = null;
        [SerializeField] private Animator crunchPointsAndHighScoreAnimator = null;

        /// <summary>
        /// Each Play call uses layer 0 and normalized time 1, which is the end of the named state.
        /// </summary>
        public void StopAtEnd(int stars)
        {
            backgroundAnimator.Play("BG Level Crunched IDLE", 0, 1);
            bannerAnimator.Play("Banner IDLE", 0, 1);
            titleAnimator.Play("Title IDLE", 0, 1);

            starsAnimator.Play("Stars IDLE Filled", 0, 1);
            // Each star uses the IDLE 360 state only if it was earned. For example, with stars =
            // 2, stars one and two use Star IDLE 360 and star three uses Star IDLE.
            star1Animator.Play(stars >= 1 ? "Star IDLE 360" : "Star IDLE", 0, 1);
            star2Animator.Play(stars >= 2 ? "Star IDLE 360" : "Star IDLE", 0, 1);
            star3Animator.Play(stars >= 3 ? "Star IDLE 360" : "Star IDLE", 0, 1);
            crunchPointsAndHighScoreAnimator.Play("Points and High Score IDLE", 0, 1);
        }
    }
}
