/*
 * Shows either the filled or the empty star object, never both at once.
 */
using UnityEngine;

namespace Views
{
	public class Star : MonoBehaviour
	{
		[SerializeField]
		GameObject empty;
		[SerializeField]
		GameObject filled;

		public void Set(bool isFilled)
		{
			empty.SetActive(!isFilled);
			filled.SetActive(isFilled);
		}
	}
}
