// Stand-in for Unity Analytics' UnityEngine.Analytics.AnalyticsEvent and AnalyticsResult: events go to the log.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0
	}

	public static class AnalyticsEvent
	{
		/// <summary>
		/// Always logs and returns Ok, unlike Unity's, which sends the event to its analytics
		/// service and can return an error result.
		/// </summary>
		public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
		{
			var line = new StringBuilder("Analytics: ").Append(customEventName);
			if (eventData != null)
			{
				foreach (var pair in eventData)
					line.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
			}
			Debug.Log(line.ToString());
			return AnalyticsResult.Ok;
		}
	}
}
