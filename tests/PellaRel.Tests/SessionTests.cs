/*
 * Checks session handling on the shared phone: an expired token is refreshed, a refused refresh
 * logs the user out, and the regular sync that a pause and resume start opens outstanding
 * consents, pulls the profile and premium state, and stamps LastSync.
 */
using System;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace PellaRel.Tests
{
	[Collection("Phone")]
	public class SessionTests
	{
		readonly PhoneFixture phone;

		public SessionTests(PhoneFixture fixture)
		{
			phone = fixture;
			phone.Reset();
		}

		[Fact]
		public void AnExpiredTokenIsRefreshedAndTheCallRetried()
		{
			var email = phone.SignIn();
			var expired = MySettings.Current.AuthenticationToken;
			// A different email makes the reloaded profile detectable.
			phone.OnMain(() => MySettings.Current.UserProfile = new User { Email = "someone else", Avatar = Avatar.Default });
			// Waits 4.5 seconds, longer than the four-second token lifetime that the fixture
			// passes to the server.
			Thread.Sleep(4500);

			phone.OpenProfileUpdate();

			phone.WaitFor(() => MySettings.Current.UserProfile.Email == email, "the profile after the refresh");
			Assert.NotEqual(expired, MySettings.Current.AuthenticationToken);
			Assert.True(MySettings.Current.IsLoggedIn);
		}

		[Fact]
		public void ARefusedRefreshLogsOutAndOffersTheLogin()
		{
			phone.SignIn();
			// A token the server refuses makes the refresh fail.
			phone.OnMain(() => MySettings.Current.AuthenticationToken = "not.issued.here");

			phone.OpenProfileUpdate();

			phone.Answer("Sign-in required", "Log in again");
			Assert.False(MySettings.Current.IsLoggedIn);
			Assert.Null(MySettings.Current.AuthenticationToken);
			phone.WaitForPage<LoginPage>();
		}

		[Fact]
		public void ARegularSyncOpensEachOutstandingConsentUntilAllAreAgreed()
		{
			phone.SignIn();
			foreach (var document in new[] { "terms", "privacy" })
			{
				// Only the first document needs a resume; the privacy consent opens after the
				// terms are agreed without another one.
				if (document == "terms")
				{
					phone.Phone.Pause();
					phone.Phone.Resume();
				}
				var page = phone.WaitForPage<ConsentPage>();
				Assert.StartsWith($"https://www.trafficapp.example/{document}?display=inapp",
					((UrlWebViewSource)page.FindByName<WebView>("WebViewConsent").Source).Url);
				phone.Tap("Agree");
				phone.WaitFor(() => !phone.Top().Equals(page), "the closed consent");
			}

			// The server must list no outstanding consents; another resume after that opens no
			// consent page.
			phone.WaitFor(() => !phone.Server("GET", "/users/consents")["need_consents"].Any(), "the agreed consents");
			phone.Phone.Pause();
			phone.Phone.Resume();
			Thread.Sleep(1500);
			Assert.IsNotType<ConsentPage>(phone.OnMain(phone.Top));
		}

		[Fact]
		public void ARegularSyncPullsProfileAndPremiumAndStampsLastSyncWithTheStores()
		{
			phone.SignIn();
			phone.ServerJson("/users", "{\"realname\":\"Pulled\"}");
			var old = DateTime.UtcNow.AddMinutes(-10);
			phone.OnMain(() =>
			{
				MySettings.Current.ServeAds = false;
				// LastSync ten minutes ago makes the stores due for a sync.
				MySettings.Current.LastSync = old;
			});

			phone.Phone.Pause();
			phone.Phone.Resume();

			phone.WaitFor(() => MySettings.Current.UserProfile.Realname == "Pulled", "the pulled profile");
			phone.WaitFor(() => MySettings.Current.ServeAds, "the pulled premium state");
			phone.WaitFor(() => MySettings.Current.LastSync > old, "the stamped sync");
			Thread.Sleep(1500);

			// Within five minutes of the last one, the stores are not synced and LastSync stays.
			var recent = DateTime.UtcNow.AddMinutes(-1);
			// One minute ago is within five minutes, so the resume must leave LastSync unchanged.
			phone.OnMain(() => MySettings.Current.LastSync = recent);
			phone.Phone.Pause();
			phone.Phone.Resume();
			Thread.Sleep(1500);
			Assert.Equal(recent, MySettings.Current.LastSync);
		}
	}
}
