/*
 * Shows the screen after a level is lost, with the current stage out of the stage count and the
 * crunch points earned so far. Each action shows an ad, when due, before acting. Back returns to
 * level selection. Use Life spends a life, offers a free-life bonus or opens the store. Start Over
 * resets the level. Both of those then pop back to the category screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Views {
	public class LevelLose : Models.PhraseCrunchScreenWithBackgroundAnimation {
		[SerializeField] private GameObject useLife;
		[SerializeField] private Text stage;
		[SerializeField] private Text crunchPoints;
		[SerializeField] private Models.PhraseCrunchScreen categoryScreen;
		[SerializeField] private Models.PhraseCrunchScreen levelSelectionScreen;
		[SerializeField] private Core.TransitionDefinition transitionToLevelSelection;
		
		private Models.LevelCrunchProgress model;

		public void Awake() {
			model = Core.Singleton<Models.LevelCrunchProgress>.Instance;
		}

		public void OnEnable() {
			base.OnEnable();

			stage.text = model.CurrentStage + "/" + model.CurrentLevel.StageCount;
			crunchPoints.text = Core.Util.ToLocalizedString(model.CrunchPointsEarnedSoFarInThisLevel);
			// Use Life appears only past stage 1, and only when the user has lives or purchases
			// are possible.
			useLife.SetActive(model.CurrentStage > 1 && (userData.Lives() > 0 || Core.Singleton<Core.BillingManager>.Instance.CanMakePayments()));
		}

		public override void GoBackRequested() {
			ShowPopupsAndDo(() => screens.PopTo(levelSelectionScreen, transitionToLevelSelection.Create()));
		}

		public void UseLife() {
			// With no lives, a pending free-life bonus is offered first and UseLife then runs
			// again; otherwise the store opens.
			if(userData.Lives() > 0) {
				ShowPopupsAndDo(() => {
					sounds.PlayUseLife();
					model.UseLife();
					screens.PopTo(categoryScreen, null);
				});
			} else if(Core.Singleton<FreeLifeBonusView>.Instance.MustShow()) {
				Core.Singleton<FreeLifeBonusView>.Instance.Check(UseLife);
			} else {
				Core.Singleton<Store>.Instance.Show(null);
			}
		}

		public void StartOver() {
			TapjoyUnity.Tapjoy.TrackEvent(
				category: null,
				action: "new-game",
				itemName: "level-crunch",
				itemTypeName: null,
				quantity: 0
			);
			ShowPopupsAndDo(() => {
				model.StartOver();
				screens.PopTo(categoryScreen, null);
			});
		}

		/// <summary>
		/// Overrides the base screen's popup delay with 1.25.
		/// </summary>
		protected override float PopupDelay() {
			return 1.25f;
		}

		protected override void ShowPopups(Action callback) {
			// An ad is considered only after losing past stage 1, unless the testAds debug toggle
			// forces it.
			if(Core.Singleton<Models.DebugToggles>.Instance.testAds || model.CurrentStage > 1) {
				Core.Singleton<Ads>.Instance.ShowAdIfEnabled(callback);
			} else {
				callback();
			}
		}
	}
}
