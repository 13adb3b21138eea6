/*
 * Declares page, event and exception tracking; the optional identifier, key and value arguments
 * default to null.
 */
using System;

namespace PellaRel
{
	public interface ILogger
	{
		void TrackPage(string identifier, string id = null);
		void TrackEvent(string identifier, string key = null, string value = null);
		void TrackException(Exception exception);
	}
}
