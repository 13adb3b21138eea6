/*
 * Tracks pages and events with optional details, and OptOut with no argument passes true.
 */
namespace PellaRel
{
	public interface IFirebaseAnalytics
	{
		void TrackPage(string identifier, string id = null);
		void TrackEvent(string identifier, string key = null, string value = null);

		void OptOut(bool optout = true);
	}
}
