/*
 * Renders one level cell in the level grid. Set stores the level and refreshes the lock state,
 * label, stars and border. PlayUnlockAnimation runs the cell's animator and reports completion
 * through a callback. GetLevel lets the list find the cell that holds a given level.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Views {
	public class LevelItem : MonoBehaviour {
		[SerializeField] private Button button;
		[SerializeField] private GameObject yellowBorder;
		[SerializeField] private Text numberLabel;
		[SerializeField] private GameObject lockImage;
		[SerializeField] private Star star1;
		[SerializeField] private Star star2;
		[SerializeField] private Star star3;
		[SerializeField] private Animator anim;
		[SerializeField] private GameObject imageAboveLocked;
		
		private Models.Level level;

		public void Set(Models.Level level) {
			this.level = level;
			numberLabel.text = level.Index.ToString();
			UpdateInfo();
		}

		/// <summary>
		/// A locked cell hides its number and stars and cannot be pressed; only the lock image
		/// stays visible.
		/// </summary>
		private void UpdateInfo() {
			var isLocked = level.IsLocked;
			var stars = level.Stars;

			button.interactable = !isLocked;

			numberLabel.gameObject.SetActive(!isLocked);

			lockImage.SetActive(isLocked);

			var visible = !isLocked;
			star1.gameObject.SetActive(visible);
			star2.gameObject.SetActive(visible);
			star3.gameObject.SetActive(visible);
			// Stars fill by count. Example: 2 stars turns on star1 and star2 but leaves star3
			// empty.
			if(visible) {
				star1.Set(stars >= 1);
				star2.Set(stars >= 2);
				star3.Set(stars >= 3);
			}

			// The yellow border marks an unlocked level with all three stars.
			yellowBorder.SetActive(visible && stars >= 3);
			
			SetLockedState(isLocked);
		}

		public void PlayUnlockAnimation(Action callback) {
			anim.enabled = true;
			imageAboveLocked.SetActive(true);
			StartCoroutine(PlayUnlockAnimationInternal(callback));
		}

		/// <summary>
		/// The sequence takes two seconds, with the tap sound played halfway through, before the
		/// callback runs.
		/// </summary>
		private IEnumerator PlayUnlockAnimationInternal(Action callback) {
			yield return new WaitForSeconds(1);
			Core.Singleton<Models.SoundEffects>.Instance.PlayButtonTap();
			yield return new WaitForSeconds(1);
			callback();
		}

		/// <summary>
		/// Disabling the animator stops any unlock animation when the cell is refreshed. The image
		/// above the lock stays only while the level is locked.
		/// </summary>
		private void SetLockedState(bool isLocked) {
			anim.enabled = false;
			imageAboveLocked.SetActive(isLocked);
		}

		public Models.Level GetLevel() {
			return level;
		}
	}
}
