// Stands in for Google Analytics for Unity (GoogleAnalyticsV4): hits are printed, nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void StartSession()
	{
		Debug.Log("[GA] StartSession");
	}

	public void LogScreen(string title)
	{
		Debug.Log("[GA] LogScreen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("[GA] LogEvent " + eventCategory + " " + eventAction + " " + eventLabel + " " + value);
	}

	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		Debug.Log("[GA] LogTiming " + timingCategory + " " + timingInterval + " " + timingName + " " + timingLabel);
	}
}
