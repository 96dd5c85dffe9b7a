/*
 * A two-state toggle drawn as two objects shown one at a time, where the on object's activeSelf is
 * the state and each change raises onToggle unless events are switched off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Core
{
	public class CustomToggle : MonoBehaviour
	{
		[System.Serializable]
		public class ToggleEvent : UnityEvent<bool> {}

		[SerializeField]
		private GameObject buttonOn;

		[SerializeField]
		private GameObject buttonOff;

		[SerializeField]
		private ToggleEvent onToggle;


		private bool isInteractable;
		private bool areEventsEnabled;

		public void Awake()
		{
			SetInteractable(true);
			SetEventsEnabled(true);
		}

		/// <summary>
		/// Clicking the on button turns the toggle off, and the off button turns it on; clicks are
		/// ignored while not interactable.
		/// </summary>
		public void ButtonOnClicked()
		{
			if (isInteractable)
			{
				Set(false);
			}
		}

		public void ButtonOffClicked()
		{
			if (isInteractable)
			{
				Set(true);
			}
		}

		public void SetInteractable(bool value)
		{
			Image image = buttonOff.GetComponent<Image>();
			// The non-interactable state dims only the off button, to half alpha.
			image.color = value ? Color.white : new Color(1, 1, 1, 0.5f);
			
			isInteractable = value;
		}

		private void Set(bool value)
		{
			buttonOff.SetActive(!value);
			buttonOn.SetActive(value);

			if (areEventsEnabled && onToggle != null)
			{
				onToggle.Invoke(value);
			}
		}

		public bool isOn
		{
			get
			{
				return buttonOn.activeSelf;
			}

			set
			{
				// Set runs only on a real change, so assigning the current value raises no event.
				if (isOn && !value)
				{
					Set(false);
				}
				else if (!isOn && value)
				{
					Set(true);
				}
			}
		}

		public bool IsInteractable()
		{
			return isInteractable;
		}

		public void SetEventsEnabled(bool value)
		{
			areEventsEnabled = value;
		}

		public void Toggle()
		{
			isOn = !isOn;
		}
	}
}
