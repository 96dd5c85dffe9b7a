/*
 * Renders one world card in the world list, showing its name, level range, earned and total stars,
 * icon and lock state. Set stores the world and refreshes the card. PlayUnlockAnimation runs the
 * animator for two seconds before calling back, and GetWorld lets the list find the card that
 * holds a given world.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Views {
	public class WorldItem : MonoBehaviour {
		[SerializeField] private Core.SpriteList icons;
		[SerializeField] private GameObject yellowBorder;
		[SerializeField] private Image icon;
		[SerializeField] private Button button;
		[SerializeField] private GameObject lockImage;
		[SerializeField] private Text worldName;
		[SerializeField] private Text levelRange;
		[SerializeField] private Text starRange;
		[SerializeField] private Star star;
		[SerializeField] private Animator anim;
		[SerializeField] private GameObject imageAboveLocked;

		private Models.World world;

		public void Set(Models.World world) {
			this.world = world;
			UpdateInfo();
		}

		public void UpdateInfo() {
			// Locked worlds use the lighter gray for their texts; unlocked worlds use the darker
			// gray.
			var lightGray = new Color32(182, 182, 182, 255);
			var darkGray = new Color32(102, 102, 102, 255);
			
			var isLocked = world.IsLocked;

			// The border shows whenever all of the world's stars are earned.
			yellowBorder.SetActive(world.EarnedStars == world.TotalStars);

			worldName.color = isLocked ? lightGray : darkGray;
			levelRange.color = isLocked ? lightGray : darkGray;
			worldName.text = world.Name;
			levelRange.text = "LEVELS  " + world.MinLevel + " - " + world.MaxLevel;
			starRange.text = world.EarnedStars + "/" + world.TotalStars;
			starRange.color = isLocked ? lightGray : darkGray;

			icon.gameObject.SetActive(!isLocked);
			if(!isLocked) {
				// The icon sprite is chosen by the world's Index and set only when the world is
				// unlocked.
				icon.sprite = icons.Get(world.Index);
			}

			lockImage.SetActive(isLocked);
			star.Set(!isLocked);
			button.interactable = !isLocked;

			SetLockedState(isLocked);
		}

		public void PlayUnlockAnimation(Action callback) {
			StartCoroutine(PlayUnlockAnimationInternal(callback));
		}

		/// <summary>
		/// The animator is enabled only for the unlock. The callback runs two seconds after it
		/// starts.
		/// </summary>
		private IEnumerator PlayUnlockAnimationInternal(Action callback) {
			anim.enabled = true;
			imageAboveLocked.SetActive(true);
			yield return new WaitForSeconds(2);
			callback();
		}

		/// <summary>
		/// Disabling the animator freezes the card in its static state on every refresh.
		/// </summary>
		private void SetLockedState(bool isLocked) {
			anim.enabled = false;
			imageAboveLocked.SetActive(isLocked);
		}

		public Models.World GetWorld() {
			return world;
		}
	}
}
