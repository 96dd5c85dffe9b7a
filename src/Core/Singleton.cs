using UnityEngine;

namespace Core
{
	/// <summary>
	/// Base of the scene-wide objects: Instance finds the one in the scene, active or not, the first
	/// time it is read (even before its Awake), and creates one when the scene holds none.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>(true);
					if (instance == null)
					{
						instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// False before the instance is first found and once it is destroyed, so teardown code
		/// doesn't create one.
		/// </summary>
		public static bool HasInstance()
		{
			return instance != null;
		}
	}
}
