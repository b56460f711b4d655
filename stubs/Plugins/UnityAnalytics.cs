// Stand-in for Unity Analytics: keeps each custom event in a list instead of sending it.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class Analytics
	{
		// Every custom event sent, in order; the host prints it.
		public static readonly List<(string name, IDictionary<string, object> data)> events = new List<(string name, IDictionary<string, object> data)>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			events.Add((customEventName, eventData));
			return AnalyticsResult.Ok;
		}
	}
}
