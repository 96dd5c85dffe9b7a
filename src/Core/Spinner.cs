/*
 * Rotates a target transform about its local Z axis at a constant rate, restarting from angle zero
 * each time this component is enabled.
 */
namespace Core
{
	using UnityEngine;

	public class Spinner : MonoBehaviour
	{
		#region Variables
		[SerializeField] private Transform rotatingObject;
		[SerializeField] private float speed = 10f;
		private float startTime;
		#endregion

		#region Lifetime

		private void OnEnable()
		{
			startTime = Time.time;
		}
		#endregion
		
		private void Update()
		{
			// Absolute angle from elapsed time, for example speed 10 after 3 seconds gives 30
			// degrees.
			float angle = (Time.time - startTime) * speed;
			rotatingObject.transform.localEulerAngles = new Vector3(0, 0f, angle);
		}
	}
}
