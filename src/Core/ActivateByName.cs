/*
 * Shows exactly the listed object whose name matches the given string and hides the rest, falling
 * back to the default object when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Core
{
	public class ActivateByName : MonoBehaviour
	{
		[SerializeField]
		private List<GameObject> gameObjects;

		[SerializeField]
		private GameObject defaultGameObject;

		public void Set(string name)
		{
			bool found = false;

			foreach (GameObject gameObject in gameObjects)
			{
				gameObject.SetActive(gameObject.name == name);

				if (gameObject.name == name)
				{
					found = true;
				}
			}

			defaultGameObject.SetActive(!found);
		}
	}
}
