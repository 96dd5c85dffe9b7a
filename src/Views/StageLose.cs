/*
 * Game-over screen for a timed run. It shows the stage reached, the points so far and the high
 * score, and offers continuing with a life, sharing, starting over or returning to the menu. Most
 * button actions go through ShowPopupsAndDo, so the popup chain in ShowPopups runs before the
 * action itself. When the screen is re-entered, as after sharing, the same values are filled in
 * but the intro animations jump straight to their end.
 */
using System;
using Core;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	public class StageLose: PhraseCrunchScreenWithBackgroundAnimation
	{
		[SerializeField] private Text stage = null;
		[SerializeField] private Text crunchPoints = null;
		[SerializeField] private Text highScore = null;
		[SerializeField] private GameObject continueButton = null;
		[SerializeField] private GameObject shareButton = null;
		[SerializeField] private GameObject startOverButton = null;
		[SerializeField] private GameObject maximumLivesUsed = null;
		[SerializeField] private StageLoseShare share = null;
		[SerializeField] private StageLoseAnimation anim = null;
		[SerializeField] private StageLosePopups popups = null;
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
			// The base setup runs first. HandleReentering then picks one of the two setups.
			HandleReentering(OnEnableRegular, OnEnableReentering);
		}

		private void OnEnableRegular()
		{
			Initialize();
		}

		private void OnEnableReentering()
		{
			Initialize();
			anim.StopAtEnd();
		}

		private void Initialize()
		{
			SetUpStats();
			SetUpButtons();
			SetUpMaxLivesUsedLabel();
		}

		private void SetUpStats()
		{
			stage.text = model.CurrentStage.ToString();
			crunchPoints.text = model.CrunchPointsEarnedSoFar.ToLocalizedString();
			highScore.text = userData.HighScore().ToLocalizedString();
		}

		private void SetUpButtons()
		{
			var isFirstStage = model.CurrentStage == 1;
			// Continue needs a stage past the first, lives left in this run, and either a stored
			// life or the ability to buy one. For example, stage 3 with run lives left, zero
			// stored lives and payments possible shows the button, which then opens the store. On
			// stage 1, share is hidden and start over is shown instead.
			var showContinueButton = !isFirstStage && !model.HasUsedAllLives() && (userData.Lives() > 0 || BillingManager.Instance.CanMakePayments());

			continueButton.SetActive(showContinueButton);
			shareButton.SetActive(!isFirstStage);
			startOverButton.SetActive(isFirstStage);
		}

		private void SetUpMaxLivesUsedLabel()
		{
			maximumLivesUsed.SetActive(model.HasUsedAllLives());
		}

		#endregion

		#region PhraseCrunchScreenWithBackgroundAnimation

		protected override float PopupDelay()
		{
			return 1.25f;
		}

		protected override void ShowPopups(Action callback)
		{
			popups.Check(() =>
			{
				// After the popups, an ad may show on any stage past the first, or on every stage
				// when the ad test toggle is on; callback runs after it either way.
				if (DebugToggles.Instance.testAds || model.CurrentStage > 1)
					Ads.Instance.ShowAdIfEnabled(callback);

				else
					callback();
			});
		}

		#endregion

		#region Button Actions

		public void UseLife()
		{
			// Without a stored life, the button opens the store directly, with no popups first.
			if (userData.Lives() > 0)
				ShowPopupsAndDo(() =>
				{
					sounds.PlayUseLife();
					model.ReplayStage();
					PopToCategoryScreen();
				});
			else
				Store.Instance.Show();
		}

		public void ShareScore()
		{
			ShowPopupsAndDo(share.Share);
		}

		public void StartOver()
		{
			ShowPopupsAndDo(() =>
			{
				model.NewGame();
				PopToCategoryScreen();
			});
		}

		public void Menu()
		{
			ShowPopupsAndDo(() =>
			{
				model.Exiting();
				mainMenuScreen.PlayAnimationFromStartOnEnable();
				screens.PopTo(mainMenuScreen);
			});
		}

		/// <summary>
		/// When the category screen is not in the stack, it is pushed on top of the main menu
		/// instead.
		/// </summary>
		private void PopToCategoryScreen()
		{
			if (screens.IsInStack(categoryScreen))
				screens.PopTo(categoryScreen);

			else
				screens.PopToAndPush(mainMenuScreen, categoryScreen);
		}

		#endregion
	}
}
