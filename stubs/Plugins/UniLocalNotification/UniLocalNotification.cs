// Stands in for the UniLocalNotification plugin (device local notifications): requests are printed.
using UnityEngine;

public static class UniLocalNotification
{
	public static void Initialize()
	{
		Debug.Log("[Notification] Initialize");
	}

	public static bool IsLocalNotificationPermitted()
	{
		return true;
	}

	public static void Register(int delay, string message, string title = "")
	{
		Debug.Log("[Notification] Register in " + delay + " s: " + title + " " + message);
	}

	public static void CancelAll()
	{
		Debug.Log("[Notification] CancelAll");
	}
}
