// Stands in for the Facebook SDK for Unity (App Events): events are printed, nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			string args = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
			Debug.Log("[FB] LogAppEvent " + logEvent + " " + valueToSum + " {" + args + "}");
		}
	}
}
