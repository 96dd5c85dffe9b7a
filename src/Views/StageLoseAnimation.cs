/*
 * Jumps three animators to their idle states in layer 0 at normalized time 1. A re-entered lose
 * screen then appears already finished instead of replaying its intro.
 */
using UnityEngine;

namespace Views
{
	public class StageLoseAnimation: MonoBehaviour
	{
		[SerializeField] private Animator backgroundAnimator = null;
		[SerializeField] private Animator stageAnimator = null;
		[SerializeField] private Animator crunchPointsAndHighScoreAnimator = null;

		public void StopAtEnd()
		{
			backgroundAnimator.Play("BG Level lose IDLE", 0, 1);
			stageAnimator.Play("Stage IDLE", 0, 1);
			crunchPointsAndHighScoreAnimator.Play("Points and High Score IDLE", 0, 1);
		}
	}
}
