// Stand-in for the Unity engine: value types, math, time, input, device and application values.
// Time advances only when Host runs a frame; input and device values are plain fields the host may set.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white
		{
			get { return new Color(1, 1, 1, 1); }
		}

		public static Color black
		{
			get { return new Color(0, 0, 0, 1); }
		}

		public static implicit operator Color(Color32 c)
		{
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color32(Color c)
		{
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		private static byte ToByte(float v)
		{
			return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	/// <summary>Nothing is laid out, so the offsets are not kept.</summary>
	public class RectOffset
	{
		public RectOffset(int left, int right, int top, int bottom)
		{
		}
	}

	public static class Mathf
	{
		public static int RoundToInt(float f)
		{
			return (int)Math.Round(f, MidpointRounding.ToEven);
		}

		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}

		public static int Max(int a, int b)
		{
			return Math.Max(a, b);
		}

		public static float Max(float a, float b)
		{
			return Math.Max(a, b);
		}

		public static int Min(int a, int b)
		{
			return Math.Min(a, b);
		}

		public static float Min(float a, float b)
		{
			return Math.Min(a, b);
		}

		public static float Clamp01(float value)
		{
			return Math.Clamp(value, 0f, 1f);
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		/// <summary>Seeds the generator, so a test can repeat a run.</summary>
		public static void InitState(int seed)
		{
			random = new System.Random(seed);
		}

		/// <summary>An integer from min up to max, max excluded (min when they are equal).</summary>
		public static int Range(int min, int max)
		{
			return max <= min ? min : random.Next(min, max);
		}

		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}
	}

	public static class Time
	{
		private static float scale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = Math.Max(0f, value); }
		}

		internal static void Advance()
		{
			frameCount++;
			deltaTime = Host.FrameStep * scale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			scale = 1f;
			time = deltaTime = 0f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		/// <summary>Set by the host to silence the game's debug lines (errors are always written).</summary>
		public static bool quiet = Environment.GetEnvironmentVariable("GAME_QUIET") == "1";

		public static void Log(object message)
		{
			if (!quiet)
			{
				Console.WriteLine(message);
			}
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public enum KeyCode
	{
		Space,
		Escape
	}

	/// <summary>Input as the device gives it; the host presses keys and sets touches.</summary>
	public static class Input
	{
		private static KeyCode keyDownFrameKey;
		private static int keyDownFrame = -1;
		public static int touchCount;

		/// <summary>Host side: the key goes down during the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			keyDownFrameKey = key;
			keyDownFrame = Time.frameCount + 1;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return key == keyDownFrameKey && Time.frameCount == keyDownFrame;
		}

		/// <summary>No mouse: no button is ever held.</summary>
		public static bool GetMouseButton(int button)
		{
			return false;
		}

		internal static void Reset()
		{
			keyDownFrame = -1;
			touchCount = 0;
			TouchScreenKeyboard.visible = false;
		}
	}

	public static class TouchScreenKeyboard
	{
		public static bool visible;
	}

	/// <summary>The device's screen in pixels; the host may set another size.</summary>
	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
	}

	/// <summary>The device; the host may set another model, until the next Host.Reset.</summary>
	public static class SystemInfo
	{
		public static string deviceModel = Environment.MachineName;
		public static string operatingSystem = Environment.OSVersion.ToString();

		internal static void Reset()
		{
			deviceModel = Environment.MachineName;
			operatingSystem = Environment.OSVersion.ToString();
			Screen.width = 1080;
			Screen.height = 1920;
		}
	}
}
