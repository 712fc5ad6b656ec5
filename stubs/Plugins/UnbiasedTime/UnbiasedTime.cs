// Stands in for the Unbiased Time asset (cheat-proof clock): its clock is the engine's, from a date fixed at process start, going on across relaunches.
using System;
using UnityEngine;

public class UnbiasedTime : MonoBehaviour
{
	private static readonly DateTime s_Epoch = DateTime.Now;
	private static float s_LastRealtime;
	private static double s_EarlierRuns;
	private static UnbiasedTime s_Instance;

	public static UnbiasedTime Instance
	{
		get
		{
			if (s_Instance == null)
			{
				var go = new GameObject("UnbiasedTime");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<UnbiasedTime>();
			}
			return s_Instance;
		}
	}

	private void Awake()
	{
		if (s_Instance == null)
			s_Instance = this;
	}

	/// <summary>
	/// The process start date plus the engine's real time since start-up, so running the player
	/// loop advances it; when the engine starts over (a relaunch), the clock goes on from where it was.
	/// </summary>
	public DateTime Now()
	{
		float realtime = Time.realtimeSinceStartup;
		if (realtime < s_LastRealtime)
			s_EarlierRuns += s_LastRealtime;
		s_LastRealtime = realtime;
		return s_Epoch.AddSeconds(s_EarlierRuns + realtime);
	}
}
