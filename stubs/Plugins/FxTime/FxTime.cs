// Stands in for the effects timer service (FxTime): callbacks after a delay, on the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FxTime : MonoBehaviour
{
	private class Timer
	{
		public float delay, left;
		public int repeat;
		public Action callback;
	}

	private static FxTime s_Time;
	private readonly List<Timer> m_Timers = new List<Timer>();

	public static FxTime time
	{
		get
		{
			if (s_Time == null)
			{
				var go = new GameObject("FxTime");
				DontDestroyOnLoad(go);
				s_Time = go.AddComponent<FxTime>();
			}
			return s_Time;
		}
	}

	/// <summary>
	/// Calls callback every delay seconds, repeat times. A callback of a destroyed object is dropped.
	/// </summary>
	public void AddTimer(float delay, int repeat, Action callback)
	{
		m_Timers.Add(new Timer { delay = delay, left = delay, repeat = repeat, callback = callback });
	}

	private void Update()
	{
		foreach (var timer in m_Timers.ToArray())
		{
			var owner = timer.callback.Target as UnityEngine.Object;
			if (timer.callback.Target is UnityEngine.Object && owner == null)
			{
				m_Timers.Remove(timer);
				continue;
			}
			timer.left -= Time.deltaTime;
			if (timer.left > 0f)
				continue;
			timer.left += timer.delay;
			if (--timer.repeat <= 0)
				m_Timers.Remove(timer);
			timer.callback();
		}
	}
}
