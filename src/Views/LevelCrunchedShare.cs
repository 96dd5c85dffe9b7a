/*
 * Drives the share button on the level-crunched screen. Sharing builds Twitter and SMS messages
 * for the current level, then hands them to ShareView with the share URL from BranchIoManager, a
 * screenshot and a lives reward. On success it tracks an event and records the share in the
 * progress model. After a share it hides the heart and disables the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Views {
	public class LevelCrunchedShare : MonoBehaviour {
		private static int livesToAwardOnShare = 1;

		[SerializeField] private LevelCrunched container;
		[SerializeField] private Button shareButton;
		[SerializeField] private GameObject shareHeart;

		private Models.LevelCrunchProgress model;

		public void Awake() {
			model = Core.Singleton<Models.LevelCrunchProgress>.Instance;
		}

		private void OnEnable() {
			// The heart, which marks that sharing earns a life, shows only after beating a world
			// and before this level has been shared.
			var visible = model.JustBeatAWorld() && !model.SharedThisLevel();
			shareHeart.SetActive(visible);

			// Resets the button each time the screen opens, because Shared leaves it
			// non-interactable.
			shareButton.interactable = true;
			if(shareButton.animator != null) {
				shareButton.animator.Play("Normal");
			}
		}

		public void ShareFromButton() {
			TapjoyUnity.Tapjoy.TrackEvent("level-crunched-share-clicked", 0);
			// Lives are awarded from the button only while the heart is showing.
			Share("level-crunch", "level-crunched-shared", shareHeart.activeInHierarchy ? livesToAwardOnShare : 0);
		}

		public void ShareFromCrunchBuddiesPopup() {
			TapjoyUnity.Tapjoy.TrackEvent("crunch-buddies-share-popup-click", 0);
			// The crunch buddies popup always offers one life, whatever the heart state.
			Share("level-crunch-crunch-buddies-popup", "crunch-buddies-share-popup-shared", 1);
		}

		private void Share(string source, string eventToTrackWhenShared, int livesToAward) {
			TapjoyUnity.Tapjoy.TrackEvent(
				category: null,
				action: "share-click",
				itemName: source,
				itemTypeName: null,
				quantity: 0
			);

			var twitterMessage = "I beat level " + model.CurrentLevel.Index + " on <appName>!\nCan you solve this?: <imageUrl>\nDownload here: <appUrl>";
			var smsMessage = "I just beat level " + model.CurrentLevel.Index + " on <appName>! See if you can out-smart me <userName>\n<appUrl>";

			// The first callback marks the container as re-entering, and the second records a
			// successful share.
			Core.Singleton<ShareView>.Instance.ShareWithDefaultMethod(
				twitterMessage,
				smsMessage,
				Core.Singleton<Core.BranchIoManager>.Instance.Url,
				() => container.SetReentering(true),
				() => Shared(eventToTrackWhenShared),
				null,
				livesToAward,
				true,
				Core.Singleton<Core.Screenshot>.Instance.Get()
			);
		}

		/// <summary>
		/// Setting SharedThisLevel means the next OnEnable keeps the heart hidden for this level.
		/// </summary>
		private void Shared(string eventToTrack) {
			TapjoyUnity.Tapjoy.TrackEvent(eventToTrack, 0);
			model.SetSharedThisLevel();
			shareHeart.SetActive(false);
			shareButton.interactable = false;
		}
	}
}
