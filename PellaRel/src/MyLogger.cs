/*
 * Sends every analytics event and page view to both HockeyApp metrics and the platform's
 * IFirebaseAnalytics service. Exceptions are turned into an ordinary event, so all three entry
 * points end in the same two calls.
 */
using System;
using Version.Plugin;
using Xamarin.Forms;

namespace PellaRel
{
	public class MyLogger : ILogger
	{
		public virtual void TrackEvent(string identifier, string key = null, string value = null)
		{
			System.Collections.Generic.Dictionary<string, string> properties = null;
			// Measurements are never filled, so HockeyApp always receives null here.
			System.Collections.Generic.Dictionary<string, double> measurements = null;

			if (key != null)
			{
				properties = new System.Collections.Generic.Dictionary<string, string>
				{
					{ "key", key }
				};
			}

			if (value != null)
			{
				// When both key and value are given, this dictionary replaces the one above, so
				// the event carries one entry named by the key; with only a key it carries "key"
				// mapped to the key.
				properties = new System.Collections.Generic.Dictionary<string, string>
				{
					{ key, value }
				};
			}

			HockeyApp.MetricsManager.TrackEvent(identifier, properties, measurements);

			DependencyService.Get<IFirebaseAnalytics>().TrackEvent(identifier, key, value);
		}

		public virtual void TrackException(Exception exception)
		{
			// The exception's full text becomes the property name and its stack trace the value,
			// logged under the fixed event name handled_exception.
			var key = exception.ToString();
			var value = exception.StackTrace;
			TrackEvent("handled_exception", key, value);
		}

		public virtual void TrackPage(string identifier, string id = null)
		{
			System.Collections.Generic.Dictionary<string, string> properties = null;
			System.Collections.Generic.Dictionary<string, double> measurements = null;

			if (id != null)
			{
				properties = new System.Collections.Generic.Dictionary<string, string>
				{
					{ "key", id }
				};
			}

			HockeyApp.MetricsManager.TrackEvent(identifier, properties, measurements);

			DependencyService.Get<IFirebaseAnalytics>().TrackPage(identifier, id);
		}
	}
}
