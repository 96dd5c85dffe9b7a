/*
 * Manages the level selection screen, which switches between the world list and one world's level
 * list. Callers set one-shot flags before the screen is enabled. OnEnable picks a flow from them:
 * animate a newly unlocked world and then a level, animate a newly unlocked level, or open the
 * current level after the transition. OnDisable clears every flag. A modal overlay blocks input
 * while these flows and the delayed list switches run.
 */
using UnityEngine;

namespace Views {
	public class LevelSelection : Models.PhraseCrunchScreen {
		private const int fullyVisibleItems = 5;

		[SerializeField] private WorldListView worldListView;
		[SerializeField] private LevelListView levelListView;
		[SerializeField] private GameObject modalOverlay;

		private bool justUnlockedALevel;
		private bool justUnlockedAWorld;
		private bool cameFromNextLevelButton;
		private bool cameFromBackButtonInLevelWinScreen;
		private bool selectLevelAfterTransition;
		private Models.Level levelToSelectAfterTransition;

		public void JustUnlockedALevel() {
			justUnlockedALevel = true;
		}

		public void JustUnlockedAWorld() {
			justUnlockedAWorld = true;
		}

		public void CameFromNextLevelButton() {
			cameFromNextLevelButton = true;
		}

		public void CameFromBackButtonInLevelWinScreen() {
			cameFromBackButtonInLevelWinScreen = true;
		}

		private void OnEnable() {
			// The "next level" and "back from win screen" paths focus on the current level; every
			// other path uses the first level not yet played.
			var level = cameFromNextLevelButton || cameFromBackButtonInLevelWinScreen ? Core.Singleton<Models.LevelCrunchProgress>.Instance.CurrentLevel : Core.Singleton<Models.LevelCrunchProgress>.Instance.FirstNonPlayedLevel();
			var index = level.Index;
			var world = Core.Singleton<Models.LevelCrunchProgress>.Instance.GetWorldOfLevel(index);

			if(justUnlockedAWorld) {
				modalOverlay.SetActive(true);
				Collapse(false, true);

				// The world list becomes active inside SetAndDo, here with no delay. The world
				// unlock animation is therefore started a frame later, and then the world expands
				// and the level unlocks.
				Core.Util.DoNextFrame(this, () => 
					worldListView.PlayUnlockAnimationFor(world, () => {
						Expand(world, false, level, () => UnlockAndSelectLevel(level));
					})
				);
			} else if(justUnlockedALevel && !Core.Singleton<Models.LevelCrunchProgress>.Instance.WasLevelCrunchBeat()) {
				modalOverlay.SetActive(true);
				Expand(world, false, level);

				Core.Util.DoNextFrame(this, () => UnlockAndSelectLevel(level));
			} else if(cameFromNextLevelButton) {
				modalOverlay.SetActive(true);
				Expand(world, false, level);
				
				// Selection waits for TransitionInEnded, so the level overview opens only after
				// the screen has finished sliding in.
				selectLevelAfterTransition = true;
				levelToSelectAfterTransition = level;
			} else if(cameFromBackButtonInLevelWinScreen) {
				modalOverlay.SetActive(true);
				Collapse(false, true);
			} else {
				modalOverlay.SetActive(false);
				Collapse(false, true);
				
				justUnlockedALevel = false;
				justUnlockedAWorld = false;
				cameFromNextLevelButton = false;
				cameFromBackButtonInLevelWinScreen = false;
				selectLevelAfterTransition = false;
				levelToSelectAfterTransition = null;
			}
		}

		/// <summary>
		/// The overlay is released and the level selected only after the unlock animation's
		/// callback.
		/// </summary>
		private void UnlockAndSelectLevel(Models.Level level) {
			levelListView.PlayUnlockAnimationFor(level, () => {
				modalOverlay.SetActive(false);
				levelListView.Selected(level);
			});
		}

		private void OnDisable() {
			justUnlockedALevel = false;
			justUnlockedAWorld = false;
			cameFromNextLevelButton = false;
			cameFromBackButtonInLevelWinScreen = false;
			selectLevelAfterTransition = false;
			levelToSelectAfterTransition = null;
			modalOverlay.SetActive(false);
		}

		public override void TransitionInEnded() {
			if(selectLevelAfterTransition) {
				levelListView.Selected(levelToSelectAfterTransition);
				selectLevelAfterTransition = false;
				levelToSelectAfterTransition = null;
			}
		}

		/// <summary>
		/// Back first collapses an open level list to the world list; only from the world list does
		/// it leave the screen.
		/// </summary>
		public override void GoBackRequested() {
			if(levelListView.gameObject.activeSelf) {
				Collapse(false, false);
			} else {
				screens.Pop(TransitionBack().Create());
			}
		}

		public void Expand(WorldItem item) {
			// A tapped world opens with a delay, focused on the first level not yet played.
			Expand(item.GetWorld(), true, Core.Singleton<Models.LevelCrunchProgress>.Instance.FirstNonPlayedLevel());
		}

		private void Expand(Models.World world, bool addDelay, Models.Level levelToFocusOn, System.Action afterExpand = null) {
			SetAndDo(levelListView.gameObject, () => {
				levelListView.Set(world, levelToFocusOn);
				if(afterExpand != null) {
					afterExpand();
				}
			}, addDelay);
		}

		public void Collapse() {
			Collapse(true, false);
		}
			
		public void Collapse(bool addDelay, bool scrollToLastUnlocked) {
			SetAndDo(worldListView.gameObject, () => {
				if(scrollToLastUnlocked) {
					worldListView.ScrollToLastUnlocked();
				}
			}, addDelay);
		}

		/// <summary>
		/// Shows exactly one of the two lists after 0.25 seconds, or at once when addDelay is
		/// false. The overlay blocks input during the switch unless an unlock flow owns it, in
		/// which case that flow releases it.
		/// </summary>
		private void SetAndDo(GameObject listView, System.Action callback, bool addDelay = true) {
			if(!justUnlockedALevel && !justUnlockedAWorld) {
				modalOverlay.SetActive(true);
			}

			Core.Util.DoAfterTime(this, () => {
				worldListView.gameObject.SetActive(false);
				levelListView.gameObject.SetActive(false);

				listView.SetActive(true);

				if(!justUnlockedALevel && !justUnlockedAWorld) {
					modalOverlay.SetActive(false);
				}

				callback();
			}, addDelay ? 0.25f : 0);
		}

		public void Selected(LevelItem item) {
			levelListView.Selected(item);
		}
	}
}
