using UnityEngine;
using UnityEngine.UI;

namespace Core
{
	/// <summary>
	/// Simply shows the current FPS (Frames per second) during the application execution.
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class FpsCounter : MonoBehaviour
	{
		private Text label;
		private double elapsedTime;
		private int frames;

		public void Awake()
		{
			label = GetComponent<Text>();
			label.text = string.Empty;

			elapsedTime = 0;
			frames = 0;
		}

		public void Update()
		{
			frames++;

			elapsedTime += Time.deltaTime;

			// Shows the frames counted in the last second or so; for example 62 frames over 1.01 s
			// shows 62.
			if (elapsedTime >= 1)
			{
				label.text = frames.ToString();

				// Keeps the leftover fraction so the next window stays aligned; a very long hitch
				// leaves less than one second.
				while (elapsedTime >= 1)
				{
					elapsedTime--;
				}

				frames = 0;
			}
		}
	}
}
