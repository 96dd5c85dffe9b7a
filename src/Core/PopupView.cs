/*
 * Shows and hides one modal popup. Show fills in the title, message, spinner, close and two
 * buttons, checks that each used part has its scene object, then plays the fade animation forward
 * on the next frame. Hide plays the same animation in reverse, then deactivates the object and
 * runs an optional callback. The input blocker stays on while either animation runs. The three tap
 * handlers each hide the popup first and only then invoke the stored action. The isHiding flag and
 * StopPendingProcesses keep a Show and a Hide that overlap from fighting over the animation.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
	public class PopupView : MonoBehaviour
	{
		private const string fadeAnimationName = "Zoom with fade";
		private const int smallFontSize = 52;
		private const int bigFontSize = 62;
		private const int upperLimitForBigFontSize = 62;
		[SerializeField]
		private VerticalLayoutGroup layoutGroup;
		[SerializeField]
		private GameObject closeContainer;
		[SerializeField]
		private GameObject titleContainer;
		[SerializeField]
		private Text title;
		[SerializeField]
		private GameObject messageContainer;
		[SerializeField]
		private Text message;
		[SerializeField]
		private GameObject spinner;
		[SerializeField]
		private GameObject buttonsContainer;
		[SerializeField]
		private GameObject button1;
		[SerializeField]
		private Text button1Label;
		[SerializeField]
		private GameObject button2;
		[SerializeField]
		private Text button2Label;
		[SerializeField]
		private Animation anim;
		[SerializeField]
		private AnimationState fade;
		[SerializeField]
		private GameObject inputBlocker;
		private Action onClose;
		private Action onTapButton1;
		private Action onTapButton2;
		private bool isHiding;

		public void Awake()
		{
			// Awake runs while the object is active, so this Hide plays the reversed fade and
			// deactivates the popup until the first Show.
			fade = anim[fadeAnimationName];
			Hide();
		}

		/// <summary>
		/// Cancels any running fade and its coroutine, so a Show during a Hide wins and the pending
		/// deactivate-and-callback never runs.
		/// </summary>
		private void StopPendingProcesses()
		{
			anim.Stop();
			StopAllCoroutines();
			isHiding = false;
		}

		public void Show(Popup.Type type, string title, string message = null, bool showSpinner = false, Action onClose = null, string button1Label = "", Action onTapButton1 = null, string button2Label = "", Action onTapButton2 = null)
		{
			// Bold tags are stripped so markup does not count toward length: "<b>Hi</b>" gives 2.
			// A null message gives -1.
			int messageLength = (message == null) ? -1 : message.Replace("<b>", string.Empty).Replace("</b>", string.Empty).Length;
			gameObject.SetActive(true);
			// Zero alpha keeps the popup invisible until the fade starts playing on the next
			// frame.
			GetComponent<CanvasGroup>().alpha = 0f;
			StopPendingProcesses();
			if (this.title != null)
			{
				if (title != null)
				{
					titleContainer.SetActive(true);
					this.title.text = title.ToUpper();
				}
				else
				{
					titleContainer.SetActive(false);
				}
			}
			else if (title != null)
			{
				// A title passed without a Text object throws; the message, spinner and close
				// checks below follow the same rule.
				throw new Exception("Title object is not set.");
			}
			if (this.message != null)
			{
				if (message != null)
				{
					switch (type)
					{
					case Popup.Type.SmallFontSize:
						this.message.fontSize = smallFontSize;
						break;
					case Popup.Type.BigFontSize:
						this.message.fontSize = bigFontSize;
						break;
					default:
						// Auto sizing picks 52 above 62 characters. A 70-character message gets 52
						// and a 40-character one gets 62.
						this.message.fontSize = ((messageLength > upperLimitForBigFontSize) ? smallFontSize : bigFontSize);
						break;
					}
					messageContainer.SetActive(true);
					this.message.text = message;
				}
				else
				{
					messageContainer.SetActive(false);
				}
			}
			else if (message != null)
			{
				throw new Exception("Message object is not set.");
			}
			if (spinner != null)
			{
				spinner.SetActive(showSpinner);
			}
			else if (showSpinner)
			{
				throw new Exception("Spinner object is not set.");
			}
			if (closeContainer != null)
			{
				closeContainer.SetActive(onClose != null);
			}
			else if (onClose != null)
			{
				throw new Exception("Close button object is not set.");
			}
			this.onClose = onClose;
			if (button1 != null)
			{
				if (onTapButton1 != null)
				{
					button1.SetActive(true);
					// The label is set only when it is not null. The default "" blanks the label
					// text.
					if (button1Label != null)
					{
						this.button1Label.text = button1Label;
					}
				}
				else
				{
					button1.SetActive(false);
				}
			}
			this.onTapButton1 = onTapButton1;
			if (button2 != null)
			{
				if (onTapButton2 != null)
				{
					button2.SetActive(true);
					if (button2Label != null)
					{
						this.button2Label.text = button2Label;
					}
				}
				else
				{
					button2.SetActive(false);
				}
			}
			this.onTapButton2 = onTapButton2;
			if (buttonsContainer != null)
			{
				// The container is hidden only when both button objects exist and both are
				// inactive.
				buttonsContainer.SetActive(button1 == null || button1.activeSelf || button2 == null || button2.activeSelf);
			}
			fade.speed = 1f;
			// Rewinds the fade to its start and sets it to play forward, even if a reversed Hide
			// was in progress.
			fade.time = 0f;
			inputBlocker.SetActive(value: true);
			if (layoutGroup != null)
			{
				// Extra vertical padding (145) applies only to a short message with no blank-line
				// paragraph break and no visible buttons. Otherwise the padding is 90, which is
				// also used when buttonsContainer is unset.
				if (message != null && messageLength <= upperLimitForBigFontSize && !message.Contains("\n\n") && buttonsContainer != null && !buttonsContainer.activeSelf)
				{
					layoutGroup.padding = new RectOffset(0, 0, 145, 145);
				}
				else
				{
					layoutGroup.padding = new RectOffset(0, 0, 90, 90);
				}
			}
			Util.DoNextFrame(this, delegate
			{
				anim.Play(fadeAnimationName);
				StartCoroutine(EnableInputWhenAnimationEnds());
			});
		}

		private IEnumerator EnableInputWhenAnimationEnds()
		{
			while (anim.IsPlaying(fadeAnimationName))
			{
				yield return null;
			}
			inputBlocker.SetActive(value: false);
		}

		public void Hide(Action callback = null)
		{
			// Repeated calls are ignored while a hide is in progress, so a double tap runs its
			// callback once.
			if (gameObject.activeSelf && !isHiding)
			{
				isHiding = true;
				fade.speed = -1f;
				// Time 0 means the fade starts from its beginning, so reverse play must begin at
				// the end. An unfinished fade-in instead reverses from its current point.
				if (fade.time == 0f)
				{
					fade.time = fade.length;
				}
				anim.Play(fadeAnimationName);
				inputBlocker.SetActive(value: true);
				StartCoroutine(DisableWhenAnimationEndsAndCall(callback));
			}
		}

		private IEnumerator DisableWhenAnimationEndsAndCall(Action callback)
		{
			while (anim.IsPlaying(fadeAnimationName))
			{
				yield return null;
			}
			inputBlocker.SetActive(value: false);
			isHiding = false;
			gameObject.SetActive(value: false);
			// The callback runs after deactivation, so it may call Show again.
			if (callback != null)
			{
				callback();
			}
		}

		public void CloseTapped()
		{
			Singleton<Models.SoundEffects>.Instance.PlayButtonTap();
			Hide(delegate
			{
				if (onClose != null)
				{
					// The field is cleared before the call, so an action that calls Show keeps its
					// newly set callback.
					Action action = onClose;
					onClose = null;
					action();
				}
			});
		}

		public void Button1Tapped()
		{
			Singleton<Models.SoundEffects>.Instance.PlayButtonTap();
			Hide(delegate
			{
				if (onTapButton1 != null)
				{
					Action action = onTapButton1;
					onTapButton1 = null;
					action();
				}
			});
		}

		public void Button2Tapped()
		{
			Singleton<Models.SoundEffects>.Instance.PlayButtonTap();
			Hide(delegate
			{
				if (onTapButton2 != null)
				{
					Action action = onTapButton2;
					onTapButton2 = null;
					action();
				}
			});
		}

		public bool IsShowing()
		{
			return gameObject.activeSelf;
		}

		/// <summary>
		/// Deactivates at once with no fade and runs no stored callbacks.
		/// </summary>
		public void Destroy()
		{
			StopPendingProcesses();
			gameObject.SetActive(value: false);
		}
	}
}
