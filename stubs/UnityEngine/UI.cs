// Stand-in for UnityEngine.UI and UnityEngine.Events: UI components keep their state and fire their
// events; nothing is drawn. EventSystems, SceneManagement and Assertions are namespaces only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			listeners.Remove(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
			{
				call();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			listeners.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray())
			{
				call(arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	// The game imports this namespace and calls nothing in it.
	internal static class Imported
	{
	}
}

namespace UnityEngine.SceneManagement
{
	// The game imports this namespace and calls nothing in it.
	internal static class Imported
	{
	}
}

namespace UnityEngine.Assertions
{
	// The game imports this namespace and calls nothing in it.
	internal static class Imported
	{
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;

		public Animator animator
		{
			get { return GetComponent<Animator>() ?? gameObject.AddComponent<Animator>(); }
		}

		/// <summary>Gives the focus to this selectable; nothing asks which one has it.</summary>
		public virtual void Select()
		{
		}
	}

	public class Button : Selectable
	{
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private string value = string.Empty;
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get { return value; }
			set
			{
				string newValue = value ?? string.Empty;
				if (newValue != this.value)
				{
					this.value = newValue;
					onValueChanged.Invoke(newValue);
				}
			}
		}

		public void ActivateInputField()
		{
			Select();
			TouchScreenKeyboard.visible = true;
		}
	}

	public class ScrollRect : Behaviour
	{
		public RectTransform content;
		public float verticalNormalizedPosition = 1f;
	}

	public class LayoutGroup : Behaviour
	{
		public RectOffset padding;
	}

	public class VerticalLayoutGroup : LayoutGroup
	{
	}

	public class ContentSizeFitter : Behaviour
	{
	}
}
