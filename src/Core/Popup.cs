using Core;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

namespace Core
{
	/// <summary>
	/// Thanks to this class, we can make use of any popup with a simple call from anywhere.
	/// </summary>
	public class Popup : Singleton<Popup>
	{
		public enum Type
		{
			Positive,
			Help,
			Alert1,
			Alert2,
			SmallFontSize,
			BigFontSize
		}

		[SerializeField]
		private PopupView defaultView;

		/// <summary>
		/// The current popup shown on the screen
		/// </summary>
		private PopupView currentView;

		/// <summary>
		/// Popup shown while we process a request.
		/// </summary>
		[SerializeField]
		private PopupView processingView;

		/// <summary>
		/// Starts this instance.
		/// </summary>
		public void Start()
		{
			// Any screen change hides the popup.
			ScreenManager.Instance.onAboutToChange += () => Hide();
		}

		public void Show(Type type, string title = null, string message = null, bool showSpinner = false, Action callback = null, string yesText = "", Action yesCallback = null, string noText = "", Action noCallback = null, PopupView view = null)
		{
			// Only one popup is shown; a showing popup is destroyed before the next one.
			if (IsShowing())
			{
				currentView.Destroy();
			}

			currentView = view != null ? view : defaultView;
			currentView.Show(type, title, message, showSpinner, callback, yesText, yesCallback, noText, noCallback);
		}

		/// <summary>
		/// Hides the current popup view.
		/// </summary>
		/// <param name="callback">Optional callback triggered when the popup is done hiding.</param>
		public void Hide(Action callback = null)
		{
			if (currentView != null && currentView.IsShowing())
			{
				currentView.Hide(callback);
			}
			else if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Determines if the popup is showing.
		/// </summary>
		/// <returns><c>true</c> if the popup is showing; otherwise, <c>false</c>.</returns>
		public bool IsShowing()
		{
			return currentView != null && currentView.IsShowing();
		}

		/// <summary>
		/// With delay set, the alert waits until the popup being hidden has gone. shouldAdjustOffset
		/// changes nothing here.
		/// </summary>
		public void Alert(Type type, string title = null, string message = null, Action callback = null, string buttonText = null, Action onButton = null, bool showCancel = true, bool delay = false, bool shouldAdjustOffset = false)
		{
			if (delay && IsShowing())
			{
				StartCoroutine(AlertWhenHidden(() => Alert(type, title, message, callback, buttonText, onButton, showCancel)));
				return;
			}

			// With showCancel set and no callback, an empty action is passed, presumably so
			// the close button still appears; false passes null.
			Singleton<Popup>.Instance.Show(type, title, message, showSpinner: false, callback: showCancel ? callback != null ? callback : () => { } : null, yesText: buttonText, yesCallback: onButton);
		}

		private IEnumerator AlertWhenHidden(Action alert)
		{
			while (IsShowing())
			{
				yield return null;
			}
			alert();
		}

		public void Processing(string message = null, Action onCancel = null, string button1Label = null, Action button1Callback = null)
		{
			// Uses the processing view, with a spinner and no second button.
			Singleton<Popup>.Instance.Show(Type.Positive, null, message, true, onCancel, button1Label, button1Callback, string.Empty, null, Singleton<Popup>.Instance.processingView);
		}

		public void Confirmation(Type type, string title, string message, Action onClose, string button1Label, Action button1Callback, string button2Label = null, Action button2Callback = null, PopupView view = null)
		{
			Singleton<Popup>.Instance.Show(type, title, message, false, onClose, button1Label, button1Callback, button2Label, button2Callback, view);
		}

		public void SimulatedOnlineRequest(MonoBehaviour owner, string processingMessage, string confirmationTitle, Action onSuccess, Action onFail, Action onCancel = null)
		{
			owner.StartCoroutine(SimulatedOnlineRequestInternal(owner, processingMessage, confirmationTitle, onSuccess, onFail, onCancel));
		}

		/// <summary>
		/// After 2 seconds onSuccess runs unless the cancel or "Fail" button stopped the owner's
		/// coroutines first; a tap whose hide fade ends after onSuccess ran does nothing.
		/// </summary>
		public IEnumerator SimulatedOnlineRequestInternal(MonoBehaviour owner, string processingMessage, string confirmationTitle, Action onSuccess, Action onFail, Action onCancel)
		{
			Action cancelCallback = null;
			bool succeeded = false;

			if (onCancel != null)
			{
				cancelCallback = () =>
				{
					if (succeeded) return;
					// Stops every coroutine on the owner, not only this request.
					owner.StopAllCoroutines();
					onCancel();
				};
			}

			Processing(processingMessage, cancelCallback, "Fail", () =>
			{
				if (succeeded) return;
				owner.StopAllCoroutines();
				onFail();
			});

			yield return new WaitForSeconds(2);

			// The processing popup is not hidden here; onSuccess has to handle that itself.
			succeeded = true;
			onSuccess();
		}

		public void SimulatedOnlineRequestSimplerVersion(MonoBehaviour owner, Action onSuccess)
		{
			Processing();

			owner.StartCoroutine(SimulatedOnlineRequestSimplerVersionInternal(owner, onSuccess));
		}

		public IEnumerator SimulatedOnlineRequestSimplerVersionInternal(MonoBehaviour owner, Action onSuccess)
		{
			yield return new WaitForSeconds(2);

			// onSuccess runs once hiding completes, or right away if nothing is showing.
			Singleton<Popup>.Instance.Hide(onSuccess);
		}

		public void UserError(string message)
		{
			Alert(Type.Alert1, null, message);
		}

		public void FeatureNotImplemented(string title)
		{
			Singleton<Popup>.Instance.Show(Type.Alert1, title, "This feature is not yet implemented.");
		}
	}
}
