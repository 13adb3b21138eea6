/*
 * Holds integer version constants and a support string, and declares the Pages enum listing the
 * app's page identifiers.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public static class Constants
	{
		public const int WalkthroughVersion = 1;
		public const int ProfileVersion = 1;

		public const string SupportEmailAddress = "support@trafficapp.example";
	}
	public enum Pages
	{
		Incidents,
		Incident,
		Map,
		Favorites,
		Settings,
		Temperatures,
		Filter,
		FilterStates,
		FilterHighways,
		FilterRoads,
		FilterCategories
	}
}
