/*
 * Star progress bar for Level Crunch. UpdateWithScore turns a score into a star count through the
 * progress singleton, lights the stars and the border, places the two star markers and sets a
 * target bar width. Update then eases the fill toward that target every frame, unless the caller
 * asked for an immediate jump.
 */
using UnityEngine;

namespace Views
{
    public class StarTracker : MonoBehaviour
    {
        [SerializeField] private GameObject whiteBorder = default(GameObject);
        [SerializeField] private GameObject yellowBorder = default(GameObject);

        [SerializeField] private RectTransform barFill = default(RectTransform);

        [SerializeField] private Star star1 = null;
        [SerializeField] private Star star2 = null;
        [SerializeField] private Star star3 = null;

        [SerializeField] private RectTransform markersContainer = default(RectTransform);
        [SerializeField] private RectTransform marker1 = default(RectTransform);
        [SerializeField] private RectTransform marker2 = default(RectTransform);

        [SerializeField] private float animationSpeed = .15f;

        /// <summary>
        /// Target fill width, in the same units as the markers container width.
        /// </summary>
        private float targetPosition;

        public void UpdateWithScore(int points, bool immediate = false)
        {
            UpdateWith(model.StarsFor(points), points, immediate);
        }

        private void UpdateWith(int stars, int points, bool immediate)
        {
            star1.Set(stars >= 1);
            star2.Set(stars >= 2);
            star3.Set(stars >= 3);

            // The yellow border replaces the white one only at three stars.
            yellowBorder.SetActive(stars >= 3);
            whiteBorder.SetActive(stars < 3);

            float size = markersContainer.sizeDelta.x;

            int pointsForStar1 = model.CurrentLevel.PointsForStars(0);
            int pointsForStar2 = model.CurrentLevel.PointsForStars(1);
            int pointsForStar3 = model.CurrentLevel.PointsForStars(2);

            // Each marker sits at its threshold's share of the third-star threshold. For example,
            // thresholds of 100, 200 and 400 with a width of 300 put the markers at 75 and 150.
            float star1Percentage = (float)pointsForStar1/(float)pointsForStar3;
            float star2Percentage = (float)pointsForStar2/(float)pointsForStar3;

            float star1MarkerPosition = size * star1Percentage;
            float star2MarkerPosition = size * star2Percentage;

            marker1.anchoredPosition = new Vector2(star1MarkerPosition, marker1.anchoredPosition.y);
            marker2.anchoredPosition = new Vector2(star2MarkerPosition, marker2.anchoredPosition.y);

            // The bar is full at the third-star threshold, and the ratio is clamped to 0..1. For
            // example, 500 points against 400 needed still gives the full width.
            targetPosition = (Mathf.Max(0, Mathf.Min(1, (float)points / (float)pointsForStar3))) * size;

            // An immediate update sets the width now; otherwise Update moves toward the target
            // over several frames.
            if(immediate)
            {
                SetBarPosition(targetPosition);
            }
        }

        private void SetBarPosition(float position)
        {
            barFill.sizeDelta = new Vector2(position, barFill.sizeDelta.y);
        }

        public void Update()
        {
            // Each frame closes animationSpeed (0.15 by default) of the remaining gap. For
            // example, moving from 0 to 100 gives 15, then 27.75.
            if(barFill.sizeDelta.x != targetPosition)
                SetBarPosition(Mathf.Lerp(barFill.sizeDelta.x, targetPosition, animationSpeed));
        }

        private Models.LevelCrunchProgress model
        {
            get
            {
                return Core.Singleton<Models.LevelCrunchProgress>.Instance;
            }
        }
    }
}
