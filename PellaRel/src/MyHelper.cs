/*
 * Static helpers shared by pages: the platform name, a position built from the last stored
 * coordinates, and opening in-app web pages whose URLs carry platform and locale query parameters.
 */
using System;
using System.Threading.Tasks;
using GeoJSON.Net.Geometry;

namespace PellaRel
{
	public static class MyHelper
	{
		public static string CurrentPlatform {
			get {
				// Any platform other than iOS or Android reports "unknown".
				var platform = "unknown";
				if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS) {
					platform = "ios";
				}
				else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android) {
					platform = "android";
				}
				return platform;
			}
		}

		public static Position CurrentPosition {
			get {
				return new Position (MySettings.Current.LastKnownLocationLatitude, MySettings.Current.LastKnownLocationLongitude);
			}
		}

		public static async Task OpenBrowserAsync(string url) {
			try {
				await Plugin.Share.CrossShare.Current.OpenBrowser (url, new Plugin.Share.Abstractions.BrowserOptions {
					UseSafariReaderMode = false,
					UseSafariWebViewController = true,
					ChromeShowTitle = true,
					ChromeToolbarColor = new Plugin.Share.Abstractions.ShareColor { A = 0xff, R = 0x72, G = 0xb4, B = 0xae }
				});
			}
			catch (System.Exception ex) {
				// Failures to open the browser are only logged and never reach the caller.
				App.Logger.TrackException (ex);
			}
		}

		public static string BuildWebUrl(string uri)
		{
			// For uri "privacy" on iOS with an English culture this yields BaseUrl followed by
			// "privacy?display=inapp&platform=ios&locale=en".
			return string.Format(Keys.BaseUrl + "{0}?display=inapp&platform={1}&locale={2}", uri, CurrentPlatform, System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
		}
	}
}
