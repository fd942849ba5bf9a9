using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Analytics events go to the log; the analytics service is not part of the game.
	/// </summary>
	public static class AnalyticsApi
	{
		/// <summary>
		/// keyValues are pairs: key, value, key, value.
		/// </summary>
		public static void LogEvent(string source, string eventName, params string[] keyValues)
		{
			Debug.Log("Analytics: " + source + " " + eventName + " " + string.Join(" ", keyValues));
		}
	}
}
