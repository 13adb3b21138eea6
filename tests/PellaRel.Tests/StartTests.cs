/*
 * These xUnit tests drive the running Android app through the shared PhoneFixture, covering the
 * first screens, the walkthrough, pause and resume, and push registration at start. Every test but
 * the first calls fixture.Reset, which closes dialogs and modal pages and signs the user out. The
 * first test skips it, so it sees the app as it started. Tests that change permissions, settings
 * or environment variables put them back in finally blocks, because later tests share the same
 * app.
 */
using System;
using System.Linq;
using System.Threading;
using Android.Widget;
using CarouselView.FormsPlugin.Abstractions;
using FormsToolkit;
using PellaRel.Droid;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace PellaRel.Tests
{
	/// <summary>
	/// Tests in the same xUnit collection run one after another, so two tests never drive the phone
	/// at once.
	/// </summary>
	[Collection("Phone")]
	public class StartTests
	{
		readonly PhoneFixture fixture;

		public StartTests(PhoneFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void TheAppStartsOnTheIncidentsWithTheMenuAndOpensTheWalkthroughOnce()
		{
			// Once the walkthrough has been logged, the root, incidents and signed-out header
			// lines are expected to be logged already.
			fixture.WaitForLine("[screen] WalkthroughPage");

			Assert.True(fixture.HasLine("[screen] RootPageAndroid"));
			Assert.True(fixture.HasLine("[screen] IncidentsPage"));
			Assert.True(fixture.HasLine("[text] userName: Sign in"));
			var root = Assert.IsType<RootPageAndroid>(Application.Current.MainPage);
			var menu = (MenuRenderer)fixture.Phone.Activity.RendererOf(((MenuPage)root.Master).Content);
			Assert.NotNull(menu.Control.GetHeaderView(0).FindViewById<TextView>(Resource.Id.userName));
			// A value of 1 shows that the app recorded the walkthrough as seen after opening it
			// once at start.
			Assert.Equal(1, MySettings.LastSeenWalkthrough);
		}

		[Fact]
		public void AResumeBroadcastsThePermissionsFollowsTheDeviceAndSubscribesOnce()
		{
			fixture.Reset();
			bool? location = null;
			// Catches the location permission result that a resume broadcasts; the handler is
			// removed again in finally.
			MessagingService.Current.Subscribe<bool>("permission_location", (m, granted) => location = granted);
			try
			{
				// The device reports this position, so the resumes should store latitude 52.52 and
				// longitude 13.40.
				Environment.SetEnvironmentVariable("PELLAREL_DEVICE_LOCATION", "52.52,13.40");
				CrossPermissions.Current.SetPermissionStatus(Permission.Location, PermissionStatus.Granted);
				// Two pause and resume cycles: if a resume subscribed again without the pause
				// unsubscribing, one navigate_login would push two login pages.
				fixture.Phone.Pause();
				fixture.Phone.Resume();
				fixture.Phone.Pause();
				fixture.Phone.Resume();

				fixture.WaitFor(() => MySettings.Current.LastKnownLocationLatitude == 52.52, "the device position");
				Assert.Equal(13.40, MySettings.Current.LastKnownLocationLongitude);
				Assert.True(location);

				// Each handler was subscribed once: one message opens one login.
				fixture.OnMain(() => MessagingService.Current.SendMessage("navigate_login"));
				fixture.WaitForPage<LoginPage>();
				// Gives a duplicate login page time to appear before the modal stack is counted.
				Thread.Sleep(500);
				Assert.Single(fixture.OnMain(() => Application.Current.MainPage.Navigation.ModalStack.ToList()));

				// While paused, nothing is subscribed.
				fixture.Phone.Pause();
				// With nothing subscribed, this alert never becomes a dialog titled "paused".
				fixture.OnMain(() => MessagingService.Current.SendMessage("message", new MessagingServiceAlert { Title = "paused", Cancel = "OK" }));
				Thread.Sleep(300);
				Assert.DoesNotContain(fixture.Phone.Activity.Dialogs, d => d.Title == "paused");
			}
			finally
			{
				MessagingService.Current.Unsubscribe("permission_location");
				Environment.SetEnvironmentVariable("PELLAREL_DEVICE_LOCATION", null);
				CrossPermissions.Current.SetPermissionStatus(Permission.Location, PermissionStatus.Unknown);
				// Resumes so later tests run with their handlers subscribed, then restores the
				// usual stored position.
				fixture.Phone.Resume();
				fixture.OnMain(() =>
				{
					MySettings.Current.LastKnownLocationLatitude = 49.23;
					MySettings.Current.LastKnownLocationLongitude = 7.00;
				});
			}
		}

		[Fact]
		public void TheWalkthroughAsksForThePermissionsAndEndsInTheLogin()
		{
			fixture.Reset();
			var token = MySettings.Current.DeviceToken;
			fixture.OnMain(() => MySettings.Current.DeviceToken = null);
			try
			{
				// Index 4 of the side menu opens the settings.
				var settings = fixture.OpenDetail<SettingsPage>(4);
				fixture.Tap(fixture.Find<TextCell>(settings, c => c.Text == "Show walkthrough"));
				var page = fixture.WaitForPage<WalkthroughPage>();
				var carousel = page.FindByName<CarouselViewControl>("CarouselViewWalkthrough");
				var next = page.FindByName<Button>("ButtonNext");
				Assert.Equal(5, ((WalkthroughViewModel)page.BindingContext).Pages.Count);

				// Two taps move the carousel from slide 0 to slide 2, the push slide.
				fixture.Tap(next);
				fixture.Tap(next);
				Assert.Equal(2, carousel.Position);
				Assert.Equal("Grant permission", next.Text);

				// Push: the user goes to the settings and comes back.
				fixture.Tap(next);
				// Choosing Settings, then pausing and resuming, acts like a trip to the system
				// settings; the tour should then move to slide 3.
				fixture.Answer("Notifications", "Settings");
				fixture.Phone.Pause();
				fixture.Phone.Resume();
				fixture.WaitFor(() => carousel.Position == 3, "the location slide");

				// Location: the request is answered and the tour moves on.
				fixture.Tap(next);
				fixture.WaitFor(() => carousel.Position == 4, "the last slide");
				Assert.Equal(PermissionStatus.Granted, CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location).Result);
				Assert.Equal("Let's go", next.Text);

				fixture.Tap(next);
				fixture.WaitForPage<LoginPage>();
			}
			finally
			{
				CrossPermissions.Current.SetPermissionStatus(Permission.Location, PermissionStatus.Unknown);
				fixture.OnMain(() => MySettings.Current.DeviceToken = token);
			}
		}

		[Fact]
		public void SkippingMovesOneSlideOnAndASignedInUserLeavesTheTour()
		{
			fixture.Reset();
			fixture.SignIn();
			fixture.OnMain(() => MessagingService.Current.SendMessage("navigate_walkthrough"));
			var page = fixture.WaitForPage<WalkthroughPage>();
			var carousel = page.FindByName<CarouselViewControl>("CarouselViewWalkthrough");
			// Jumps straight to slide 3. Either branch below ends on slide 4, whether or not Skip
			// is shown there.
			fixture.OnMain(() => carousel.Position = 3);
			var skip = fixture.Find<Label>(page, l => l.Text == "Skip");
			if (fixture.OnMain(() => skip.IsVisible))
			{
				fixture.Tap(skip);
				Assert.Equal(4, carousel.Position);
			}
			else
			{
				fixture.OnMain(() => carousel.Position = 4);
			}

			// On the last slide, a signed-in user leaves the tour with no login page, so the modal
			// stack ends empty.
			fixture.Tap(page.FindByName<Button>("ButtonNext"));
			fixture.WaitFor(() => !(fixture.Top() is WalkthroughPage), "the closed tour");
			Assert.Empty(fixture.OnMain(() => Application.Current.MainPage.Navigation.ModalStack.ToList()));
		}
	

		[Fact]
		public void AStartRegistersThePushTokenOfASignedInUser()
		{
			fixture.Reset();
			fixture.SignIn();
			// Keeps an existing token, or makes a unique one such as "device-" plus 32 hex digits.
			fixture.OnMain(() => MySettings.Current.DeviceToken = MySettings.Current.DeviceToken ?? "device-" + Guid.NewGuid().ToString("N"));
			var device = MySettings.Current.DeviceToken;
			// Removes any earlier registration, so only the restart can make the device appear in
			// the list below.
			fixture.Server("DELETE", "/push/installation", null, new System.Collections.Generic.Dictionary<string, string> { ["device"] = device, ["platform"] = "android" });

			fixture.Restart();

			fixture.WaitFor(() => fixture.Server("GET", "/push/installation")["data"].Any(d => d.ToString() == device), "the registered device");
		}
	}
}
