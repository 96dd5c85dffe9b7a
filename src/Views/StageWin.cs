/*
 * Screen shown after a won stage in a timed run, with a random title and the points earned in that
 * stage. Both buttons first run the crunch-points bonus check through ShowPopupsAndDo, using the
 * 1.5 returned by PopupDelay, and only then act. Continue advances the run and returns to
 * categories. Menu records the exit and pops to the main menu.
 */
using System;
using Core;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	public class StageWin: PhraseCrunchScreenWithBackgroundAnimation
	{
		[SerializeField] private Text title = null;
		[SerializeField] private Text crunchPoints = null;
		[SerializeField] private PhraseCrunchScreen categoryScreen = null;
		[SerializeField] private MainMenu mainMenuScreen = null;

		private TimeCrunchProgress model;

		#region Views.IView

		public void Awake()
		{
			model = TimeCrunchProgress.Instance;
		}

		public void OnEnable()
		{
			base.OnEnable();

			title.text = StageWinTitles.Instance.PickOne().ToUpper();
			crunchPoints.text = "+" + model.CrunchPointsEarnedThisStage.ToLocalizedString();
		}

		#endregion

		#region PhraseCrunchScreenWithBackgroundAnimation

		protected override float PopupDelay()
		{
			return 1.5f;
		}

		protected override void ShowPopups(Action callback)
		{
			CrunchPointsBonusView.Instance.Check(callback);
		}

		#endregion

		#region Button Actions

		public void Continue()
		{
			ShowPopupsAndDo(GoToNextScreen);
		}

		public void MainMenu()
		{
			ShowPopupsAndDo(() =>
			{
				model.Exiting();
				mainMenuScreen.PlayAnimationFromStartOnEnable();
				screens.PopTo(mainMenuScreen);
			});
		}

		#endregion

		#region Private Methods

		private void GoToNextScreen()
		{
			// Advancing comes first, so the run has moved on before the category screen returns.
			// If that screen is not in the stack, it is pushed above the main menu.
			model.Advance();

			if (screens.IsInStack(categoryScreen))
				screens.PopTo(categoryScreen);

			else
				screens.PopToAndPush(mainMenuScreen, categoryScreen);
		}

		#endregion
	}
}
