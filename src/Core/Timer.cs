using System;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Calls onTick every interval after Run, the first one an interval after it, and onComplete
	/// right after the last of its ticks; -1 or int.MaxValue ticks never end. Time runs at the set
	/// speed, can be paused, and can be extended with Add.
	/// </summary>
	public class Timer : MonoBehaviour
	{
		private float interval;
		private int ticks;
		private Action onComplete;
		private Action onTick;
		private int ticksDone;
		private float elapsed;
		private float added;
		private float speed = 1f;
		private bool running;
		private bool paused;
		private int generation;

		public void Initialize(float interval, Action onComplete, int ticks = 1, Action onTick = null)
		{
			generation++;
			this.interval = interval;
			this.onComplete = onComplete;
			this.ticks = ticks;
			this.onTick = onTick;
			running = false;
			paused = false;
			ticksDone = 0;
			elapsed = 0f;
			added = 0f;
			speed = 1f;
		}

		public void Run()
		{
			generation++;
			ticksDone = 0;
			elapsed = 0f;
			running = true;
			paused = false;
		}

		public void Stop()
		{
			generation++;
			running = false;
		}

		public void Pause()
		{
			paused = true;
		}

		public void Resume()
		{
			paused = false;
		}

		/// <summary>
		/// True from Run until the last tick or Stop, paused or not.
		/// </summary>
		public bool IsRunning()
		{
			return running;
		}

		private bool IsEndless()
		{
			return ticks < 0 || ticks == int.MaxValue;
		}

		public float TotalTime()
		{
			return IsEndless() ? float.PositiveInfinity : interval * ticks + added;
		}

		/// <summary>
		/// Seconds left at the current speed.
		/// </summary>
		public float TimeLeft()
		{
			return Mathf.Max(0f, TotalTime() - elapsed) / speed;
		}

		public float NormalizedTimeLeft()
		{
			return IsEndless() ? 1f : Mathf.Clamp01((TotalTime() - elapsed) / TotalTime());
		}

		public void SetSpeed(float speed)
		{
			this.speed = speed;
		}

		/// <summary>
		/// Gives the timer that many more seconds before its next ticks.
		/// </summary>
		public void Add(float seconds)
		{
			added += seconds;
		}

		public float TickInterval()
		{
			return interval;
		}

		private void Update()
		{
			if (!running || paused)
			{
				return;
			}
			elapsed += Time.deltaTime * speed;
			int current = generation;
			while (running && current == generation && (interval > 0f || !IsEndless()) && elapsed >= interval * (ticksDone + 1) + added - 0.0001f)
			{
				ticksDone++;
				if (onTick != null)
				{
					onTick();
				}
				if (current == generation && !IsEndless() && ticksDone >= ticks)
				{
					running = false;
					if (onComplete != null)
					{
						onComplete();
					}
				}
			}
		}
	}
}
