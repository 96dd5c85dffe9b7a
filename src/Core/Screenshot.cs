using System.Collections;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Grabs part of the screen at the end of a frame, kept as JPEG for sharing.
	/// </summary>
	public class Screenshot : Singleton<Screenshot>
	{
		private byte[] lastImage;

		/// <summary>
		/// The rect is in normalized screen coordinates.
		/// </summary>
		public IEnumerator Take(Rect normalizedRect)
		{
			yield return new WaitForEndOfFrame();

			int width = Mathf.RoundToInt(normalizedRect.width * UnityEngine.Screen.width);
			int height = Mathf.RoundToInt(normalizedRect.height * UnityEngine.Screen.height);
			Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
			texture.ReadPixels(new Rect(normalizedRect.x * UnityEngine.Screen.width, normalizedRect.y * UnityEngine.Screen.height, width, height), 0, 0);
			texture.Apply();
			lastImage = texture.EncodeToJPG();
			Destroy(texture);
		}

		/// <summary>
		/// The last screenshot taken, or null.
		/// </summary>
		public byte[] Get()
		{
			return lastImage;
		}
	}
}
