/*
 * On-screen keyboard that plays appear and disappear animations and forwards key presses to
 * subscribers through its three events. An input blocker is active while either animation plays. A
 * coroutine polls the clip each frame, clears the blocker once it stops, deactivates the object
 * after hiding, and then runs the optional callback. Each frame the submit button's interactable
 * state is mirrored onto an enabled or a disabled image.
 */
using Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	public class Keyboard : MonoBehaviour
	{
		private const string appearAnimationName = "Keyboard appears";
		private const string disappearAnimationName = "Keyboard disappears";

		[SerializeField]
		private Animation anim;

		[SerializeField]
		private AnimationState appear;

		[SerializeField]
		private AnimationState disappear;

		[SerializeField]
		private GameObject inputBlocker;

		[SerializeField]
		private Button submit;

		[SerializeField]
		private GameObject enabledImage;

		[SerializeField]
		private GameObject disabledImage;

		public delegate void OnLetter(char letter);

		public delegate void OnBackspace();

		public delegate void OnSubmit();

		public event OnLetter onLetter;

		public event OnBackspace onBackspace;

		public event OnSubmit onSubmit;

		private bool isOpen;

		public void Awake()
		{
			// The states are looked up by clip name here, replacing any serialized values, so that
			// Pause and Resume can change their speed later.
			this.appear = this.anim[Keyboard.appearAnimationName];
			this.disappear = this.anim[Keyboard.disappearAnimationName];
			this.isOpen = false;
		}

		public void Show(System.Action callback = null)
		{
			base.gameObject.SetActive(true);
			this.SetAnimationSpeed(1f);
			this.anim.Play(Keyboard.appearAnimationName);
			this.inputBlocker.SetActive(true);
			// The object is activated just above so that the coroutine can start; the callback
			// runs only after the appear clip stops playing.
			base.StartCoroutine(this.EnableInputWhenAnimationEndsAndCall(callback));
			this.isOpen = true;
		}

		private IEnumerator EnableInputWhenAnimationEndsAndCall(System.Action callback)
		{
			while (this.anim.IsPlaying(Keyboard.appearAnimationName))
			{
				yield return null;
			}
			this.inputBlocker.SetActive(false);
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		public void Hide(System.Action callback = null)
		{
			this.isOpen = false;
			// An inactive object cannot run a coroutine, so in that case the callback is invoked
			// at once without animating.
			if (base.gameObject.activeInHierarchy)
			{
				this.anim.Play(Keyboard.disappearAnimationName);
				this.inputBlocker.SetActive(true);
				base.StartCoroutine(this.DisableWhenAnimationEndsAndCall(callback));
			}
			else if (callback != null)
			{
				callback();
			}
		}

		private IEnumerator DisableWhenAnimationEndsAndCall(System.Action callback)
		{
			while (this.anim.IsPlaying(Keyboard.disappearAnimationName))
			{
				yield return null;
			}
			this.inputBlocker.SetActive(false);
			base.gameObject.SetActive(false);
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		public void Letter(string letter)
		{
			// Only the first character is forwarded, so a button passing "AB" raises onLetter with
			// 'A'.
			this.onLetter(letter[0]);
		}

		public void Backspace()
		{
			this.onBackspace();
		}

		public void Submit()
		{
			this.onSubmit();
		}

		public void Pause()
		{
			this.SetAnimationSpeed(0f);
		}

		public void Resume()
		{
			this.SetAnimationSpeed(1f);
		}

		private void SetAnimationSpeed(float speed)
		{
			// The states are assigned in Awake, and until then the speed change is skipped.
			if (this.appear != null)
			{
				this.appear.speed = speed;
				this.disappear.speed = speed;
			}
		}

		public bool IsOpen()
		{
			return this.isOpen;
		}

		public void EnableSubmitButton(bool enable)
		{
			this.submit.interactable = enable;
		}

		public void Update()
		{
			this.enabledImage.SetActive(this.submit.interactable);
			this.disabledImage.SetActive(!this.submit.interactable);
		}
	}
}
