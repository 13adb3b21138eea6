/*
 * Collects fixed configuration strings: the local database file name, the web and API base
 * addresses, the API version and a client identifier.
 */
namespace PellaRel
{
	public static class Keys
	{
		public const string DatabaseName = "pellarel.db";

		public const string BaseUrl = "https://www.trafficapp.example/";
		public const string ApiBaseUrl = "https://api.trafficapp.example/";
		public const string ApiVersion = "v1";

		public const string FacebookClientId = "YOUR_FACEBOOK_CLIENT_ID";
	}
}
