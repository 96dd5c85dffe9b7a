using UnityEngine;

namespace Core
{
	/// <summary>
	/// Debug lines. Callers pass false for routine traces; every line is written the same way.
	/// </summary>
	public static class D
	{
		public static void Log(string message, bool important = true)
		{
			Debug.Log(message);
		}
	}
}
