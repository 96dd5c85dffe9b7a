using UnityEngine;
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Container for a list of Sprites that we prefer to add using the inspector instead of adding several ScriptableObjects.
	/// </summary>
	public class SpriteList : MonoBehaviour
	{
		[SerializeField]
		private List<Sprite> sprites;

		/// <summary>
		/// When true, index 1 returns the first sprite.
		/// </summary>
		[SerializeField]
		private bool oneBased = true;

		public Sprite Get(int index)
		{
			return sprites[index - (oneBased ? 1 : 0)];
		}

		public int Count
		{
			get
			{
				return sprites.Count;
			}
		}
	}
}
