/*
 * Lists every world from the progress model in a pool of WorldItem cards, refreshed each time it
 * is enabled. It can scroll to the last unlocked world and run a world's unlock animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Views {
	public class WorldListView : MonoBehaviour {
		[SerializeField] private ScrollRect scroll;
		[SerializeField] private List<WorldItem> items;

		public void OnEnable() {
			UpdateGrid();
		}

		private void UpdateGrid() {
			var worlds = Core.Singleton<Models.LevelCrunchProgress>.Instance.Worlds;

			// Assumes there are at least as many cards as worlds; extra cards are left untouched.
			for(var i = 0; i < worlds.Count; i++) {
				items[i].Set(worlds[i]);
			}
		}

		public void ScrollToLastUnlocked() {
			var worlds = Core.Singleton<Models.LevelCrunchProgress>.Instance.Worlds;

			// Finds the first locked world from index 1, or the end of the list. Example: 5 worlds
			// with worlds[3] the first locked one gives i = 3, and scrolling puts the world at
			// index 2, two items from the bottom, in view.
			for(var i = 1; i <= worlds.Count; i++) {
				if(i == worlds.Count || worlds[i].IsLocked) {
					Core.Util.DoInCoroutine(this, () => Core.Util.ScrollToItemAtBottom(scroll, worlds.Count() - i, 277, -25, 0));
					break;
				}
			}
		}

		public void PlayUnlockAnimationFor(Models.World world, Action callback) {
			// Calls back at once when no card holds a world with that Index, so the unlock flow
			// continues.
			if(items.Any(item => item.GetWorld().Index == world.Index)) {
				var worldItem = items.First(i => i.GetWorld() == world);
				worldItem.PlayUnlockAnimation(callback);
			} else {
				callback();
			}
		}
	}
}
