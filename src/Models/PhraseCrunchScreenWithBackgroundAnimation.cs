/*
 * Adds a delayed, one-time popup step to a crunch screen. When the transition in ends, a timer
 * waits PopupDelay seconds and then shows popups unless hasShownPopups is already set. The flag is
 * cleared on every enable. Subclasses override ShowPopups and PopupDelay. A screen flagged by
 * SetReentering skips popups once through HandleReentering.
 */
using System;
using UnityEngine;

namespace Models {
    public class PhraseCrunchScreenWithBackgroundAnimation : PhraseCrunchScreen {
        [SerializeField] private Core.Timer popupTimer;
        private bool hasShownPopups;
        private bool isReentering;

        public PhraseCrunchScreenWithBackgroundAnimation() : base() {
        }

        public void OnEnable() {
            hasShownPopups = false;
        }

        public void OnDisable() {
            popupTimer.Stop();
        }

        public override void TransitionInEnded() {
            popupTimer.Initialize(PopupDelay(), () => {
                if (!hasShownPopups) {
                    ShowPopupsInternal(() => {});
                }
            }, 1);
            popupTimer.Run();
        }

        /// <summary>
        /// Runs callback at once if popups were already shown, otherwise passes it to ShowPopups;
        /// the base ShowPopups never calls it.
        /// </summary>
        protected virtual void ShowPopupsAndDo(System.Action callback) {
            if (hasShownPopups) {
                callback();
            } else {
                ShowPopupsInternal(callback);
            }
        }

        private void ShowPopupsInternal(System.Action callback) {
            // Set before showing so the timer and ShowPopupsAndDo cannot both show popups.
            hasShownPopups = true;
            ShowPopups(callback);
        }

        protected void DontShowPopupsThisTime() {
            popupTimer.Stop();
            hasShownPopups = true;
        }

        protected virtual void ShowPopups(System.Action callback) {
        }

        protected virtual float PopupDelay() {
            return 0.0f;
        }

        protected void HandleReentering(System.Action onFirstEnter, System.Action onReentering) {
            if (isReentering) {
                isReentering = false;
                DontShowPopupsThisTime();
                onReentering();
            } else {
                onFirstEnter();
            }
        }

        public void SetReentering(bool value) {
            isReentering = value;
        }
    }
}
