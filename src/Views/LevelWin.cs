/*
 * Shows the outcome of a stage in level play: a random title, the points just earned, and either a
 * continue button or, after the last stage, an area that moves on by itself. OnEnable fills the
 * labels and picks which control shows. TransitionInEnded starts a three-second timer, but only
 * after the last stage. Continue runs whether it is pressed or fired by that timer, and either
 * pushes the level-crunched screen or advances the level and pops back to categories.
 */
using Core;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	public class LevelWin: PhraseCrunchScreen
	{
		private const float secondsBeforeMovingOnAfterLastStage = 3f;

		[SerializeField] private Text title = null;
		[SerializeField] private Text crunchPoints = null;

		[SerializeField] private GameObject continueButton = null;
		[SerializeField] private Timer lastStageTimer = null;
		[SerializeField] private GameObject lastStageInteractiveArea = null;

		[SerializeField] private PhraseCrunchScreen levelCrunchedScreen = null;
		[SerializeField] private PhraseCrunchScreen categoryScreen = null;
		[SerializeField] private MainMenu mainMenuScreen = null;

		private LevelCrunchProgress model;

		#region Views.IView

		public void Awake()
		{
			model = LevelCrunchProgress.Instance;
		}

		public void OnEnable()
		{
			// Clears any timer left running from an earlier showing before TransitionInEnded may
			// start a new one.
			lastStageTimer.Stop();

			title.text = StageWinTitles.Instance.PickOne().ToUpper();
			crunchPoints.text = "+" + model.CrunchPointsMadeThisStage.ToLocalizedString();
			continueButton.SetActive(!model.JustPlayedLastStage());
			lastStageInteractiveArea.SetActive(model.JustPlayedLastStage());
		}

		public override void TransitionInEnded()
		{
			base.TransitionInEnded();

			if (model.JustPlayedLastStage())
			{
				lastStageTimer.Initialize(secondsBeforeMovingOnAfterLastStage, Continue);
				lastStageTimer.Run();
			}
		}

		#endregion

		#region Button Actions

		public void Continue()
		{
			// Stopping first keeps a running timer from calling Continue again after a manual
			// press.
			lastStageTimer.Stop();

			if (model.JustPlayedLastStage())
				screens.Push(levelCrunchedScreen);

			else
			{
				model.AdvanceInLevel();
				screens.PopTo(categoryScreen);
			}
		}

		public void MainMenu()
		{
			lastStageTimer.Stop();
			mainMenuScreen.PlayAnimationFromStartOnEnable();
			screens.PopTo(mainMenuScreen);
		}

		#endregion
	}
}
