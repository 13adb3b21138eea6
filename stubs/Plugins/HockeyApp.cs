/*
 * Stand-in for HockeyApp's metrics: it records the events it is sent, unless disabled.
 */
using System.Collections.Generic;

namespace HockeyApp
{
	public static class MetricsManager
	{
		public static bool Disabled { get; set; }

		/// <summary>
		/// The events tracked so far, with their properties.
		/// </summary>
		public static List<KeyValuePair<string, Dictionary<string, string>>> Events { get; } = new List<KeyValuePair<string, Dictionary<string, string>>>();

		public static void TrackEvent(string eventName, Dictionary<string, string> properties, Dictionary<string, double> measurements)
		{
			if (Disabled)
				return;
			lock (Events)
				Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, properties));
		}
	}
}
