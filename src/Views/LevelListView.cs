/*
 * Shows the levels of one world in a fixed pool of cells arranged in rows of four. Set fills the
 * pool from the world, hides unused cells and empty rows, then schedules a scroll to the focused
 * level. That scroll runs in the next LateUpdate. Selecting a level starts it in the progress
 * model and shows the level overview. After the overview, the first-time introduction, the level
 * crunch introduction or the category screen is pushed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Views {
	public class LevelListView : MonoBehaviour {
		/// <summary>
		/// UpdateGrid indexes items directly, so items must hold at least this many cells and a
		/// world must have no more levels than that.
		/// </summary>
		private const int numViews = 40;
		private const int itemsPerRow = 4;

		[SerializeField] private WorldItem worldItem;
		[SerializeField] private ScrollRect scroll;
		[SerializeField] private LevelOverview levelOverview;
		[SerializeField] private Introduction introductionScreen;
		[SerializeField] private Tutorial tutorialScreen;
		[SerializeField] private LevelCrunchIntroduction levelCrunchIntroductionScreen;
		[SerializeField] private Models.PhraseCrunchScreen categoryScreen;
		[SerializeField] private List<LevelItem> items;
		[SerializeField] private List<GameObject> rows;

		private Models.World world;
		private Models.UserData userData;
		/// <summary>
		/// Holds a single pending action that LateUpdate runs once and then clears.
		/// </summary>
		private Action actionToDoOnLateUpdate;

		public void Awake() {
			userData = Models.User.Data;
		}

		public void Set(Models.World world, Models.Level levelToFocusOn) {
			this.world = world;
			worldItem.Set(this.world);
			UpdateGrid();
			MakeSureThatLevelIsVisible(levelToFocusOn);
		}

		private void MakeSureThatLevelIsVisible(Models.Level level) {
			var index = items.FindIndex(item => item.gameObject.activeSelf && item.GetLevel() == level);
			if(index == -1) {
				// With no visible cell for the level, the list is scrolled to the top.
				scroll.verticalNormalizedPosition = 1;
				return;
			}

			var activeRows = rows.Count(r => r.activeSelf);
			// Example: with 3 active rows and the level at index 5, row is 1, so indexFromBottom
			// is 3 - 1 - 1 = 1.
			var row = index / itemsPerRow;


			actionToDoOnLateUpdate = () => Core.Util.ScrollToItemAtBottom(
				scroll,
				indexFromBottom: activeRows - row - 1,
				itemHeight: 276,
				offsetFromBottom: -22,
				offsetFromTopOfOverlay: -25
			);
		}

		public void LateUpdate() {
			if(actionToDoOnLateUpdate != null) {
				actionToDoOnLateUpdate();
				actionToDoOnLateUpdate = null;
			}
		}

		private void UpdateGrid() {
			var levels = world.Levels;

			for(var i = 0; i < levels.Count; i++) {
				items[i].gameObject.SetActive(true);
				items[i].Set(levels[i]);
			}

			for(var i = levels.Count; i < numViews; i++) {
				items[i].gameObject.SetActive(false);
			}

			foreach(var row in rows) {
				// A row stays active only while at least one of its child cells is active, so
				// trailing empty rows are hidden.
				row.SetActive(Core.Util.Children(row.transform).Any(child => child.gameObject.activeSelf));
			}
		}

		public void Selected(LevelItem item) {
			Selected(item.GetLevel());
		}

		public void Selected(Models.Level level) {
			// The level is started in the model before the overview is shown.
			Core.Singleton<Models.LevelCrunchProgress>.Instance.StartLevel(level);
			levelOverview.Show(level, true, () => LevelOverviewShown(level));
		} 
		
		private void LevelOverviewShown(Models.Level level) {
			// The welcome introduction appears once. It is marked as shown before the push, so
			// later selections go to the level crunch introduction, when it must show, or straight
			// to categories.
			var showPopup = !userData.WasLevelCrunchPopupShown();
			var screenManager = Core.Singleton<Core.ScreenManager>.Instance;

			if(showPopup) {
				introductionScreen.Initialize(
					title: "WELCOME TO\nLEVEL CRUNCH",
					message: "Advance through levels to\nunlock categories. In no time,\nyou'll be a Crunch Genius!",
					showTutorial: !userData.WasLevelCrunchOrTimeCrunchPopupShown(),
					nextScreen: categoryScreen
				);
				userData.LevelCrunchPopupWasShown();

				screenManager.Push(introductionScreen, null);
			} else if(levelCrunchIntroductionScreen.MustShow()) {
				screenManager.Push(levelCrunchIntroductionScreen, null);
			} else {
				screenManager.Push(categoryScreen, null);
			}
		}

		public void PlayUnlockAnimationFor(Models.Level level, Action callback) {
			// Calls back straight away when no shown cell holds the level, so the chain never
			// stalls: a hidden cell cannot run the animation.
			if(items.Any(item => item.gameObject.activeSelf && item.GetLevel() == level)) {
				var levelItem = items.First(i => i.gameObject.activeSelf && i.GetLevel() == level);
				levelItem.PlayUnlockAnimation(callback);
			} else {
				callback();
			}
		}
	}
}
