/*
 * Handles the share button on the lose screen. The heart shows only when CurrentLife is above 2
 * and the run has set a high score. Its visibility decides whether one life or none is passed to
 * the share view. When sharing leaves the screen, the container is marked as re-entering, so its
 * intro animations are skipped on return. A finished share hides the heart and disables the button
 * until the next enable.
 */
using Core;
using Models;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	public class StageLoseShare: MonoBehaviour
	{
		[SerializeField] private StageLose container = null;
		[SerializeField] private Button shareButton = null;
		[SerializeField] private GameObject shareHeart = null;

		private const int livesToAward = 1;

		private TimeCrunchProgress model;

		#region Unity

		public void Awake()
		{
			model = TimeCrunchProgress.Instance;
		}

		private void OnEnable()
		{

			shareHeart.SetActive(model.CurrentLife > 2 && model.HasMadeHighScore());
			shareButton.interactable = true;
			// Reset to the normal state so a button disabled by an earlier share does not keep its
			// disabled look.
			if (shareButton.animator != null)
			{
				shareButton.animator.Play("Normal");
			}
		}

		#endregion

		#region Actions

		public void Share()
		{
			Tapjoy.TrackEvent(null, "share-click", "time-crunch", null, 0);
			Tapjoy.TrackEvent("stage-lose-share-clicked", 0);

			var text = "I just scored " + model.CrunchPointsEarnedSoFar.ToLocalizedString() + " on <appName>! Try to out-smart me! <userName>\n<appUrl>";

			ShareView.Instance.ShareWithDefaultMethod
			(
				message: text,
				alternativeMessage: null,
				url: BranchIoManager.Instance.Url,
				onTransition: () => container.SetReentering(true),
				onShareSucceeded: Shared,
				livesToAward: shareHeart.activeSelf ? livesToAward : 0
			);
		}

		private void Shared()
		{
			Tapjoy.TrackEvent("stage-lose-shared", 0);
			shareHeart.SetActive(false);
			shareButton.interactable = false;
		}

		#endregion
	}
}
