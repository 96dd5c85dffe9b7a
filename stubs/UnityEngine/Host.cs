// Stand-in for the Unity engine: the host side that does the engine's part headless. It sends the
// messages, runs frames and coroutines, and lets the example and tests run frames, reset the engine
// and fill unset serialized references with blank objects. Used by the example and tests only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitingOn;
		internal int yieldFrame;
		internal float yieldTime;
		internal bool done;
	}

	public static class Host
	{
		/// <summary>Game seconds per frame at a time scale of 1.</summary>
		public const float FrameStep = 1f / 30f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Behaviour> behaviours = new List<Behaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		private static List<Action> nextFrame = new List<Action>();
		private static bool endOfFrame;

		/// <summary>Raised by Reset, so stand-ins clear their state between tests.</summary>
		public static event Action OnReset;

		/// <summary>Raised by Restart (and Reset), so stand-ins drop what lives in the game's process, such as a session.</summary>
		public static event Action OnRestart;

		/// <summary>Runs an action at the start of the next frame, as a reply from a device or a network would arrive.</summary>
		public static void NextFrame(Action action)
		{
			nextFrame.Add(action);
		}

		public static void RunFrame()
		{
			Time.Advance();
			List<Action> actions = nextFrame;
			nextFrame = new List<Action>();
			foreach (Action action in actions)
			{
				action();
			}
			foreach (Behaviour b in Live())
			{
				if (!b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
			foreach (Behaviour b in Live())
			{
				if (b.started && b.isActiveAndEnabled)
				{
					Send(b, "Update");
				}
			}
			ResumeCoroutines();
			foreach (IAnimated animated in objects.ToList().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<IAnimated>()))
			{
				animated.Advance(Time.deltaTime);
			}
			foreach (Behaviour b in Live())
			{
				if (b.started && b.isActiveAndEnabled)
				{
					Send(b, "LateUpdate");
				}
			}
			endOfFrame = true;
			ResumeCoroutines();
			endOfFrame = false;
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				RunFrame();
			}
		}

		/// <summary>Runs frames for the given number of game seconds.</summary>
		public static void RunSeconds(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end - 0.0001f)
			{
				RunFrame();
			}
		}

		/// <summary>Runs frames until the condition holds; false if it still doesn't after maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames && !condition(); i++)
			{
				RunFrame();
			}
			return condition();
		}

		/// <summary>
		/// Loads a scene's inactive root objects as Unity does: all of them become active first,
		/// then each active behaviour gets Awake and OnEnable, in order.
		/// </summary>
		public static void LoadScene(IEnumerable<GameObject> roots)
		{
			List<GameObject> loaded = roots.ToList();
			foreach (GameObject go in loaded)
			{
				go.active = true;
			}
			foreach (GameObject go in loaded.SelectMany(root => root.Subtree()).ToList())
			{
				foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
				{
					if (go.activeInHierarchy && !b.destroyed)
					{
						b.Activated();
					}
				}
			}
		}

		/// <summary>Destroys every object and clears time, input, prefs in memory and the stand-ins' state.</summary>
		public static void Reset()
		{
			SystemInfo.Reset();
			Restart();
			if (OnReset != null)
			{
				OnReset();
			}
		}

		/// <summary>
		/// The game quits and starts again on the same device: every object is destroyed, time and
		/// input start over and the prefs are what the last Save wrote. The outside services keep
		/// their state.
		/// </summary>
		public static void Restart()
		{
			foreach (GameObject go in objects.ToList())
			{
				if (go.transform.parent == null)
				{
					Object.Destroy(go);
				}
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			nextFrame.Clear();
			Time.Reset();
			Input.Reset();
			AudioListener.volume = 1f;
			PlayerPrefs.Reload();
			if (OnRestart != null)
			{
				OnRestart();
			}
		}

		/// <summary>
		/// Fills each serialized reference of the component that is still unset, as a scene would
		/// hold it: engine objects with blank children, events, lists and arrays empty, strings empty.
		/// References to the game's own components stay for the caller to set.
		/// </summary>
		public static void Fill(Component component)
		{
			foreach (FieldInfo field in SerializedFields(component.GetType()))
			{
				if (IsUnset(field.GetValue(component)))
				{
					object blank = Blank(field.FieldType, field.Name, component);
					if (blank != null)
					{
						field.SetValue(component, blank);
					}
				}
			}
		}

		/// <summary>The fields a scene holds values for: public or [SerializeField], not readonly, of the type and its bases.</summary>
		public static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly)
					{
						yield return field;
					}
				}
			}
		}

		/// <summary>Null, or an object destroyed since.</summary>
		public static bool IsUnset(object value)
		{
			return value == null || (value is Object o && Object.IsNull(o));
		}

		private static object Blank(Type type, string name, Component owner)
		{
			if (type == typeof(string))
			{
				return string.Empty;
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract)
			{
				return Activator.CreateInstance(type);
			}
			if (type.Assembly != typeof(Host).Assembly)
			{
				return null;
			}
			if (type == typeof(GameObject))
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(owner.transform);
				return go;
			}
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(owner.transform);
				if (type == typeof(Transform) || type == typeof(RectTransform))
				{
					return go.transform;
				}
				Component blank = go.AddComponent(type);
				Fill(blank);
				return blank;
			}
			if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			return null;
		}

		internal static void Register(Behaviour b)
		{
			if (!behaviours.Contains(b))
			{
				behaviours.Add(b);
			}
		}

		private static List<Behaviour> Live()
		{
			behaviours.RemoveAll(b => b.destroyed);
			return behaviours.ToList();
		}

		internal static void Send(Behaviour target, string message, params object[] args)
		{
			if (target.destroyed)
			{
				return;
			}
			Type type = target.GetType();
			MethodInfo method;
			if (!messages.TryGetValue((type, message), out method))
			{
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length && !m.IsGenericMethod);
				}
				messages[(type, message)] = method;
			}
			if (method == null)
			{
				return;
			}
			try
			{
				object result = method.Invoke(target, args.Length == 0 ? null : args);
				if (result is IEnumerator routine && target is MonoBehaviour mb)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.owner == (object)owner)
				{
					c.done = true;
					coroutines.Remove(c);
				}
			}
		}

		private static void Step(Coroutine c)
		{
			while (!c.done)
			{
				bool more;
				more = c.routine.MoveNext();
				if (!more)
				{
					c.done = true;
					coroutines.Remove(c);
					return;
				}
				object current = c.routine.Current;
				c.yieldFrame = Time.frameCount;
				c.yieldTime = Time.time;
				if (current is IEnumerator nested)
				{
					current = StartCoroutine(c.owner, nested);
				}
				c.waitingOn = current;
				if (!Ready(c, false))
				{
					return;
				}
			}
		}

		private static bool Ready(Coroutine c, bool atEndOfFrame)
		{
			object w = c.waitingOn;
			if (w == null)
			{
				return Time.frameCount > c.yieldFrame;
			}
			if (w is WaitForSeconds seconds)
			{
				return Time.time >= c.yieldTime + seconds.seconds - 0.0001f && Time.frameCount > c.yieldFrame;
			}
			if (w is WaitForEndOfFrame)
			{
				return atEndOfFrame;
			}
			if (w is Coroutine nested)
			{
				return nested.done;
			}
			if (w is CustomYieldInstruction custom)
			{
				return !custom.keepWaiting;
			}
			return Time.frameCount > c.yieldFrame;
		}

		private static void ResumeCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy))
				{
					c.done = true;
					coroutines.Remove(c);
				}
				else if (!c.done && (endOfFrame ? c.waitingOn is WaitForEndOfFrame : !(c.waitingOn is WaitForEndOfFrame)) && Ready(c, endOfFrame))
				{
					Step(c);
				}
			}
		}
	}
}
