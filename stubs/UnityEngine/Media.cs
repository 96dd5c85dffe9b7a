// Stand-in for the Unity engine: animation, audio and rendering are not rebuilt. Animation keeps the
// clips played and for how long; a clip asked for by name is a blank placeholder with a short, finite
// length; Animator and AudioSource take their calls and keep nothing; sprites and textures are blank.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Host side: components whose state moves with the frames.</summary>
	internal interface IAnimated
	{
		void Advance(float deltaTime);
	}

	public class AnimationClip : Object
	{
		/// <summary>Length in seconds of every placeholder clip.</summary>
		public const float PlaceholderLength = 0.25f;

		/// <summary>Poses the object as the clip would at that time: a blank clip has nothing to pose.</summary>
		public void SampleAnimation(GameObject go, float time)
		{
		}
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		public float time;
		public float length;
		internal bool playing;
	}

	public class Animation : Behaviour, IAnimated
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState state))
				{
					state = new AnimationState { name = name, length = AnimationClip.PlaceholderLength };
					states[name] = state;
				}
				return state;
			}
		}

		public AnimationClip GetClip(string name)
		{
			return new AnimationClip { name = name };
		}

		public bool Play(string name)
		{
			foreach (AnimationState other in states.Values.Where(s => s.name != name))
			{
				other.playing = false;
				other.time = 0f;
			}
			this[name].playing = true;
			return true;
		}

		public bool IsPlaying(string name)
		{
			return states.TryGetValue(name, out AnimationState state) && state.playing;
		}

		public bool isPlaying
		{
			get { return states.Values.Any(s => s.playing); }
		}

		public void Stop()
		{
			foreach (AnimationState state in states.Values)
			{
				state.playing = false;
				state.time = 0f;
			}
		}

		void IAnimated.Advance(float deltaTime)
		{
			if (!enabled)
			{
				return;
			}
			foreach (AnimationState state in states.Values.Where(s => s.playing))
			{
				state.time += deltaTime * state.speed;
				if ((state.speed >= 0f && state.time >= state.length) || (state.speed < 0f && state.time <= 0f))
				{
					// A clip that ends stops and rewinds, forwards or backwards.
					state.playing = false;
					state.time = 0f;
				}
			}
		}
	}

	/// <summary>Nothing reads an animator's states or parameters back, so it keeps none.</summary>
	public class Animator : Behaviour
	{
		public void Play(string stateName)
		{
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
		}

		public void SetTrigger(string name)
		{
		}

		public void SetBool(string name, bool value)
		{
		}

		public void SetInteger(string name, int value)
		{
		}

		public void Stop()
		{
		}
	}

	/// <summary>Nothing is heard, and nothing asks what is playing.</summary>
	public class AudioSource : Behaviour
	{
		public void Play()
		{
		}

		public void Stop()
		{
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}

	public class Sprite : Object
	{
	}

	public enum TextureFormat
	{
		RGB24
	}

	/// <summary>A blank image: reading the screen gives black pixels of the size asked for.</summary>
	public class Texture2D : Object
	{
		internal readonly int width;
		internal readonly int height;

		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGB24, bool mipChain = false)
		{
			this.width = width;
			this.height = height;
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}
	}

	public static class ImageConversion
	{
		/// <summary>
		/// A baseline greyscale JPEG of the texture's size. Nothing is rendered, so every 8x8 block
		/// is the same flat grey: a DC difference of 0 and an end of block, one bit each.
		/// </summary>
		public static byte[] EncodeToJPG(this Texture2D texture, int quality = 75)
		{
			List<byte> jpg = new List<byte> { 0xFF, 0xD8 };
			jpg.AddRange(new byte[] { 0xFF, 0xDB, 0x00, 0x43, 0x00 });
			jpg.AddRange(Enumerable.Repeat((byte)1, 64));
			jpg.AddRange(new byte[] { 0xFF, 0xC0, 0x00, 0x0B, 0x08, (byte)(texture.height >> 8), (byte)texture.height, (byte)(texture.width >> 8), (byte)texture.width, 0x01, 0x01, 0x11, 0x00 });
			// One Huffman table each for DC and AC, holding a single one-bit code for symbol 0.
			foreach (byte tableClass in new byte[] { 0x00, 0x10 })
			{
				jpg.AddRange(new byte[] { 0xFF, 0xC4, 0x00, 0x14, tableClass, 0x01 });
				jpg.AddRange(new byte[15]);
				jpg.Add(0x00);
			}
			jpg.AddRange(new byte[] { 0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00 });
			int blocks = ((texture.width + 7) / 8) * ((texture.height + 7) / 8);
			int bytes = (blocks * 2 + 7) / 8;
			jpg.AddRange(Enumerable.Repeat((byte)0, bytes - 1));
			int bitsInLast = blocks * 2 - (bytes - 1) * 8;
			jpg.Add((byte)(0xFF >> bitsInLast));
			jpg.AddRange(new byte[] { 0xFF, 0xD9 });
			return jpg.ToArray();
		}
	}
}
