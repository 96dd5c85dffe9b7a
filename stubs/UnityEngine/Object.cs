// Stand-in for the Unity engine: objects, game objects, components and behaviours, run headless.
// Unity's messages are found by reflection and sent by Host (Host.cs), as the engine would send them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public string name
		{
			get { return objectName ?? GetType().Name; }
			set { objectName = value; }
		}

		// Unity's null rule: a destroyed object compares equal to null.
		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && destroyed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>
		/// Takes effect at once, with OnDisable and OnDestroy sent during the call, whereas Unity
		/// defers the destruction to the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			if (obj is GameObject go)
			{
				go.DestroyNow();
			}
			else if (obj is Component c)
			{
				c.DestroyNow();
			}
			else
			{
				obj.destroyed = true;
			}
		}

		public static T FindObjectOfType<T>(bool includeInactive = false)
		{
			foreach (GameObject go in Host.objects.ToList())
			{
				if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (c is T t && !c.destroyed)
					{
						return t;
					}
				}
			}
			return default(T);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private readonly RectTransform rectTransform;
		internal bool active = true;
		internal bool destroying;

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			// Every object gets a RectTransform here, whereas Unity gives ordinary game objects a
			// plain Transform.
			rectTransform = new RectTransform();
			rectTransform.Attach(this);
			components.Add(rectTransform);
			Host.objects.Add(this);
		}

		public Transform transform
		{
			get { return rectTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active != value && !destroyed)
			{
				ChangeHierarchy(() => active = value);
			}
		}

		// Applies a change of activity or parent and sends the messages of each object whose
		// activity in the hierarchy it changed, parents first.
		internal void ChangeHierarchy(Action change)
		{
			List<GameObject> subtree = Subtree().ToList();
			List<bool> before = subtree.Select(go => go.activeInHierarchy).ToList();
			change();
			for (int i = 0; i < subtree.Count; i++)
			{
				GameObject go = subtree[i];
				bool now = go.activeInHierarchy;
				if (before[i] == now || go.destroyed)
				{
					continue;
				}
				foreach (Component c in go.components.ToList())
				{
					if (go.activeInHierarchy != now)
					{
						break;
					}
					if (c is Behaviour b && !b.destroyed)
					{
						if (now)
						{
							b.Activated();
						}
						else
						{
							b.Deactivated();
						}
					}
				}
			}
		}

		internal IEnumerable<GameObject> Subtree()
		{
			yield return this;
			foreach (Transform child in transform.children.ToList())
			{
				foreach (GameObject go in child.gameObject.Subtree())
				{
					yield return go;
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(require.m_Type0) == null)
				{
					AddComponent(require.m_Type0);
				}
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			component.Attach(this);
			components.Add(component);
			if (component is Behaviour b && activeInHierarchy)
			{
				b.Activated();
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault(c => !IsNull(c as Object));
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public T[] GetComponents<T>()
		{
			return components.OfType<T>().Where(c => !IsNull(c as Object)).ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Subtree().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();
		}

		internal void DestroyNow()
		{
			if (destroying)
			{
				return;
			}
			destroying = true;
			foreach (Transform child in transform.children.ToList())
			{
				child.gameObject.DestroyNow();
			}
			foreach (Component c in components.ToList())
			{
				c.DestroyNow();
			}
			destroyed = true;
			if (transform.parent != null)
			{
				transform.parent.children.Remove(transform);
			}
			Host.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		private GameObject owner;

		internal void Attach(GameObject go)
		{
			owner = go;
			name = go.name;
		}

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return owner.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		internal virtual void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			// Destroying a Transform here destroys its whole game object, whereas Unity refuses to
			// destroy a Transform and logs an error.
			if (this is Transform && !owner.destroying)
			{
				Destroy(owner);
				return;
			}
			if (this is Behaviour b)
			{
				b.Destroyed();
			}
			destroyed = true;
			owner.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;
		internal bool awoken;
		internal bool started;
		internal bool enabledNow;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				if (gameObject != null && gameObject.activeInHierarchy)
				{
					if (value)
					{
						Enable();
					}
					else
					{
						Disable();
					}
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && !destroyed && gameObject.activeInHierarchy; }
		}

		internal void Activated()
		{
			if (!awoken)
			{
				awoken = true;
				Host.Send(this, "Awake");
			}
			if (isEnabled && !destroyed && gameObject.activeInHierarchy)
			{
				Enable();
			}
		}

		internal void Deactivated()
		{
			if (isEnabled)
			{
				Disable();
			}
			if (this is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
			}
		}

		private void Enable()
		{
			if (enabledNow)
			{
				return;
			}
			enabledNow = true;
			Host.Register(this);
			Host.Send(this, "OnEnable");
		}

		private void Disable()
		{
			if (!enabledNow)
			{
				return;
			}
			enabledNow = false;
			Host.Send(this, "OnDisable");
		}

		internal void Destroyed()
		{
			if (enabledNow)
			{
				Disable();
			}
			if (this is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
			}
			if (awoken)
			{
				Host.Send(this, "OnDestroy");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Host.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			Host.StopAllCoroutines(this);
		}
	}

	public class Transform : Component, IEnumerable
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localEulerAngles;

		public Transform parent
		{
			get { return parentTransform; }
		}

		/// <summary>
		/// worldPositionStays is ignored and localPosition is kept, so the world position moves
		/// with the new parent, whereas Unity by default keeps the world position.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays = false)
		{
			if (newParent == parentTransform)
			{
				return;
			}
			gameObject.ChangeHierarchy(() =>
			{
				if (parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = newParent;
				if (newParent != null)
				{
					newParent.children.Add(this);
				}
			});
		}

		public Vector3 position
		{
			// Sums local positions up the parent chain and leaves out rotation and scale, which
			// Unity's position applies.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			// Likewise a plain subtraction, with no rotation or scale applied.
			return point - position;
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetAsLastSibling()
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
				parentTransform.children.Add(this);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition;
		public Vector2 offsetMin;

		public Rect rect
		{
			// Built from sizeDelta at the origin, leaving out the anchors and pivot that Unity's
			// rect takes into account.
			get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); }
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
