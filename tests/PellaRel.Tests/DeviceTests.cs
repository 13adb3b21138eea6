/*
 * Checks the Android side of the app through the shared PhoneFixture: the side menu, settings
 * actions, analytics opt-outs, push notifications, logging, locale mapping, ad banner sizing and
 * custom renderers. Process-wide values such as MySettings.Current.DeviceToken,
 * NotificationManager.NotificationsEnabled, DisplayMetrics.Screen, Locale.Default and
 * CultureInfo.CurrentCulture are changed inside try/finally and then restored, because every test
 * in the collection shares them. Forms elements are created, changed and read through OnMain, so
 * their bindings and renderers run on the main thread. Native controls are reached through
 * RendererOf and CellViewOf.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Support.Design.Widget;
using Android.Widget;
using Firebase.Analytics;
using Firebase.Messaging;
using PellaRel.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using CheckBox = Android.Widget.CheckBox;

namespace PellaRel.Tests
{
	[Collection("Phone")]
	public class DeviceTests
	{
		readonly PhoneFixture phone;

		public DeviceTests(PhoneFixture fixture)
		{
			phone = fixture;
			phone.Reset();
		}

		/// <summary>
		/// Goes from the FlyoutPage's menu page to its renderer and returns the native
		/// NavigationView, so tests select items as a user would. Every call looks the view up
		/// again on the main thread.
		/// </summary>
		NavigationView Menu() => phone.OnMain(() =>
			((MenuRenderer)phone.Phone.Activity.RendererOf(((MenuPage)((FlyoutPage)Application.Current.MainPage).Flyout).Content)).Control);

		[Fact]
		public void TheSideMenuFollowsTheSignInAndSwitchesThePages()
		{
			// The header TextView is captured once and polled later, so the checks see its text
			// change in place on sign-in and sign-out.
			var userName = phone.OnMain(() => Menu().GetHeaderView(0).FindViewById<TextView>(Resource.Id.userName));
			Assert.Equal("Sign in", userName.Text);
			var email = phone.SignIn();
			phone.WaitFor(() => userName.Text == email, "the e-mail in the menu");

			// Each menu id is paired with the page type expected as the current page of the detail
			// NavigationPage, and the loop waits for each page before selecting the next item.
			foreach (var (item, page) in new[] { (Resource.Id.menu_alerts, typeof(MapPage)), (Resource.Id.menu_news, typeof(FavoritesPage)),
				(Resource.Id.menu_contact, typeof(SettingsPage)), (Resource.Id.menu_qa, typeof(IncidentsPage)) })
			{
				phone.OnMain(() => Menu().SelectItem(item));
				phone.WaitFor(() => page.IsInstanceOfType(((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage), page.Name);
			}

			// The sign-out goes straight through the IAuthentication service rather than through
			// the settings page.
			phone.OnMain(() => DependencyService.Get<IAuthentication>().Logout(false));
			phone.WaitFor(() => userName.Text == "Sign in", "the sign-in label");
		}

		[Fact]
		public void SettingsListTheAdFreeProductAndPurchasesEndUnpaid()
		{
			var settings = phone.OpenDetail<SettingsPage>(4);
			var pro = settings.FindByName<TextCell>("TextCellPro");
			// The product row is filled in while the view model loads, so the test waits for both
			// the text and IsBusy to clear before it reads the price.
			phone.WaitFor(() => pro.Text == "adfree" && !((SettingsViewModel)settings.BindingContext).IsBusy, "the product");
			Assert.Equal("1.99 €", pro.Detail);

			// Tapping the product while signed out leads to the login page, and signing in there
			// returns to the settings.
			phone.Tap(pro);
			phone.WaitForPage<LoginPage>();
			phone.SignIn(login: (LoginPage)phone.OnMain(phone.Top));
			phone.WaitFor(() => phone.Top() is SettingsPage, "the settings");

			var billing = Plugin.InAppBilling.CrossInAppBilling.Current;
			phone.Tap(pro);
			// The purchase is only recorded as a request. The fixed one-second pause gives the
			// restore time to act before the test checks that ads are still served.
			phone.WaitFor(() => billing.PurchaseRequests.Contains("com.pellarel.iap.adfree"), "the purchase");
			phone.Tap(settings.FindByName<TextCell>("TextCellRestore"));
			System.Threading.Thread.Sleep(1000);
			Assert.True(MySettings.Current.ServeAds);
		}

		[Fact]
		public void SettingsOpenTheWebPagesAndComposeTheFeedback()
		{
			var settings = phone.OpenDetail<SettingsPage>(4);
			phone.Tap(phone.Find<TextCell>(settings, c => c.Text == "Help center"));
			// Opening the help page shows up as the URL that the share plugin opened last, built
			// with MyHelper.BuildWebUrl as the app builds it.
			phone.WaitFor(() => Plugin.Share.CrossShare.Current.Opened.LastOrDefault() == MyHelper.BuildWebUrl("help"), "the help page");

			phone.Tap(phone.Find<TextCell>(settings, c => c.Text == "Send feedback"));
			// The sent mail is read by position: index 1 is the subject, and index 2 is the body,
			// which holds the device model, the platform and the app version.
			var mail = Plugin.Messaging.CrossMessaging.Current.EmailMessenger.Sent.Last();
			Assert.Equal("Feedback", mail[1]);
			Assert.Contains(Plugin.DeviceInfo.CrossDeviceInfo.Current.Model, mail[2]);
			Assert.Contains("Android", mail[2]);
			Assert.Contains(Version.Plugin.CrossVersion.Current.Version, mail[2]);
		}

		[Fact]
		public void TheAnonymousDataSwitchesShowAndPassOnTheOptOuts()
		{
			// With analytics opted out and crashes not, the first switch must start off and the
			// second on.
			phone.OnMain(() => MySettings.Current.OptOutAnalytics = true);
			var settings = phone.OpenDetail<SettingsPage>(4);
			phone.Tap(phone.Find<TextCell>(settings, c => c.Text == "Anonymous data"));
			var page = phone.WaitForPage<AnonymousDataPage>();
			var switches = phone.OnMain(() => PhoneFixture.Descendants(page).OfType<SwitchCell>().ToList());
			Assert.False(switches[0].On);
			Assert.True(switches[1].On);

			// Turning the first switch on clears the opt-out and enables HockeyApp metrics and
			// Firebase collection together.
			phone.OnMain(() => switches[0].On = true);
			Assert.False(MySettings.Current.OptOutAnalytics);
			Assert.False(HockeyApp.MetricsManager.Disabled);
			Assert.True(FirebaseAnalytics.GetInstance(null).CollectionEnabled);

			// The crash switch works the other way round: off sets OptOutCrashes and stops
			// automatic crash uploads, and on brings them back.
			phone.OnMain(() => switches[1].On = false);
			Assert.True(MySettings.Current.OptOutCrashes);
			Assert.False(HockeyApp.Android.CrashManager.Listener.ShouldAutoUploadCrashes());
			phone.OnMain(() => switches[1].On = true);
			Assert.True(HockeyApp.Android.CrashManager.Listener.ShouldAutoUploadCrashes());

			// The default opt-out stops the collection.
			phone.OnMain(() => DependencyService.Get<IFirebaseAnalytics>().OptOut());
			Assert.False(FirebaseAnalytics.GetInstance(null).CollectionEnabled);
		}

		[Fact]
		public void APushMessagePostsANotificationWithANewIdEachTime()
		{
			var manager = Android.App.NotificationManager.FromContext(null);
			// Posted keeps growing across tests, so the count taken here lets the test slice off
			// only this test's notifications.
			var before = manager.Posted.Count;
			var message = new RemoteMessage(new Dictionary<string, string> { ["filter"] = "SL|All|All|All" }, "Jam on the A1", "12 km between Trier and Saarbrücken");

			phone.Phone.ReceivePush(message);
			// Sending the same message twice must post two notifications with different ids, so
			// neither replaces the other.
			phone.Phone.ReceivePush(message);
			// Another filter's message, and one with data only.
			phone.Phone.ReceivePush(new RemoteMessage(new Dictionary<string, string> { ["filter"] = "BY|All|All|All" }, "Jam on the A9", "3 km"));
			phone.Phone.ReceivePush(new RemoteMessage(new Dictionary<string, string> { ["filter"] = "HE|All|All|All" }, null, null));

			var posted = manager.Posted.Skip(before).ToList();
			Assert.Equal(4, posted.Count);
			// Each message's filter is carried in its notification's content intent extras, and
			// the data-only message still posts, with no title.
			Assert.Equal("BY|All|All|All", posted[2].Value.ContentIntent.Intent.Extras["filter"]);
			Assert.Null(posted[3].Value.Title);
			Assert.NotEqual(posted[0].Key, posted[1].Key);
			Assert.Equal("Jam on the A1", posted[0].Value.Title);
			Assert.Equal("12 km between Trier and Saarbrücken", posted[0].Value.Text);
			Assert.Equal("SL|All|All|All", posted[0].Value.ContentIntent.Intent.Extras["filter"]);
		}

		[Fact]
		public void PushIsRegisteredWithAToken_AndTheDevicesNotificationSetting()
		{
			var push = DependencyService.Get<IPushNotifications>();
			// The current token is kept and put back in finally, because the setting is shared by
			// later tests.
			var token = MySettings.Current.DeviceToken;
			try
			{
				phone.OnMain(() => MySettings.Current.DeviceToken = "token");
				// IsRegistered needs both a device token and enabled notifications, and the test
				// takes each away in turn.
				Assert.True(push.IsRegistered);
				Android.App.NotificationManager.NotificationsEnabled = false;
				Assert.False(push.IsRegistered);
				Android.App.NotificationManager.NotificationsEnabled = true;
				phone.OnMain(() => MySettings.Current.DeviceToken = null);
				Assert.False(push.IsRegistered);
			}
			finally
			{
				Android.App.NotificationManager.NotificationsEnabled = true;
				phone.OnMain(() => MySettings.Current.DeviceToken = token);
			}
		}

		[Fact]
		public void TheLoggerSendsEventsPagesAndExceptionsToHockeyAppAndFirebase()
		{
			var firebase = FirebaseAnalytics.GetInstance(null);
			// The calls run on the main thread. The asserts expect HockeyApp to get events with
			// their properties, with the page's id under "key". Firebase gets the event as key and
			// value parameters, and its current screen becomes the name and the id joined by a
			// dash.
			phone.OnMain(() =>
			{
				App.Logger.TrackEvent("filter", "states", "SL");
				App.Logger.TrackPage("Incident", "42");
				App.Logger.TrackException(new System.InvalidOperationException("lost"));
			});

			var events = HockeyApp.MetricsManager.Events;
			Assert.Contains(events, e => e.Key == "filter" && e.Value?.GetValueOrDefault("states") == "SL");
			Assert.Contains(events, e => e.Key == "Incident" && e.Value?.GetValueOrDefault("key") == "42");
			// An exception that was never thrown has no stack trace, so its text goes under "key".
			Assert.Contains(events, e => e.Key == "handled_exception" && e.Value.GetValueOrDefault("key")?.Contains("lost") == true);
			Assert.Contains(firebase.Events, e => e.Key == "filter" && e.Value.Values.GetValueOrDefault("key") == "states" && e.Value.Values.GetValueOrDefault("value") == "SL");
			Assert.Equal("Incident-42", firebase.CurrentScreen);
		}

		/// <summary>
		/// For example, gsw_CH maps to de-CH, an unknown region such as de_XX falls back to its
		/// language de, and an unknown language falls back to en.
		/// </summary>
		[Theory]
		[InlineData("de_DE", "de-DE")]
		[InlineData("gsw_CH", "de-CH")]
		[InlineData("en_US", "en-US")]
		[InlineData("de_XX", "de")]
		[InlineData("xx_YY", "en")]
		[InlineData(null, "en-US")]
		public void TheDeviceLocaleSetsTheCulture(string locale, string culture)
		{
			// The culture and Locale.Default belong to the whole process, so both are put back in
			// finally.
			var machine = CultureInfo.CurrentCulture;
			try
			{
				// Without a locale set, the device's own, on a machine with no culture (LANG=C).
				CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
				Java.Util.Locale.Default = locale == null ? null : new Java.Util.Locale(locale);
				Assert.Equal(culture, DependencyService.Get<ILocalize>().GetCurrentCultureInfo().Name);
			}
			finally
			{
				Java.Util.Locale.Default = null;
				CultureInfo.CurrentCulture = machine;
			}
		}

		/// <summary>
		/// At density 2, heights of 640, 1280 and 1920 pixels are 320, 640 and 960 dp, and the
		/// banner is expected to be 32, 50 and 90 high.
		/// </summary>
		[Theory]
		[InlineData(640, 2f, 32)]
		[InlineData(1280, 2f, 50)]
		[InlineData(1920, 2f, 90)]
		public void TheAdBannerHeightFollowsTheScreen(int pixels, float density, int height)
		{
			var screen = Android.Util.DisplayMetrics.Screen;
			try
			{
				Android.Util.DisplayMetrics.Screen = new Android.Util.DisplayMetrics { HeightPixels = pixels, Density = density };
				// As the pages declare it, without an ad unit id.
				var banner = new AdMobView();
				// Setting the element on a new renderer is what sets the banner's HeightRequest,
				// which is read right after.
				phone.OnMain(() => new AdMobRenderer(phone.Phone.Activity).SetElement(banner));
				Assert.Equal(height, banner.HeightRequest);
			}
			finally
			{
				Android.Util.DisplayMetrics.Screen = screen;
			}
		}

		[Fact]
		public void TheRenderersDropTheBordersShowThePlaceholderAndMirrorTheCheckmarks()
		{
			phone.SignIn();
			var profile = phone.OpenProfileUpdate();
			// RendererOf gives the native renderer of a Forms element, so the test can check that
			// the native controls have no background.
			var entry = (NoBorderEntryRenderer)phone.Phone.Activity.RendererOf(profile.FindByName<Entry>("EntryCar"));
			Assert.Null(entry.Control.Background);
			var picker = (NoBorderPickerRenderer)phone.Phone.Activity.RendererOf(profile.FindByName<Picker>("PickerGender"));
			Assert.Null(picker.Control.Background);
			// With no gender chosen, the picker shows "Gender" as its hint and leaves its text
			// empty.
			Assert.Equal("Gender", picker.Control.Hint);
			Assert.Null(picker.Control.Text);

			// The option starts checked, and the native checkbox must follow changes both ways:
			// from the model to the view and from the view to the model.
			var option = new Category { Name = "ACCIDENT" };
			var options = phone.OnMain(() => new FilterOptionsPage(new List<Checkable> { option }));
			phone.OnMain(() => profile.Navigation.PushAsync(options));
			var cell = phone.Find<CheckmarkCellView>(phone.WaitForPage<FilterOptionsPage>());
			var checkbox = (CheckBox)((BaseCellView)phone.OnMain(() => phone.Phone.Activity.CellViewOf(cell))).AccessoryView;
			Assert.True(checkbox.Checked);
			phone.OnMain(() => option.IsChecked = false);
			Assert.False(checkbox.Checked);
			phone.OnMain(() => checkbox.Checked = true);
			Assert.True(option.IsChecked);
		}

		[Fact]
		public void TheTabsOfTheiOSRootLogTheirPageViews()
		{
			// The iOS root page is built here on Android as well. Switching tabs logs a page view
			// as the last HockeyApp event, named after the tab: child 1 gives Map and child 3
			// gives Settings.
			var root = phone.OnMain(() => new RootPageiOS());
			phone.OnMain(() => root.CurrentPage = root.Children[1]);
			Assert.Equal("Map", HockeyApp.MetricsManager.Events.Last().Key);
			phone.OnMain(() => root.CurrentPage = root.Children[3]);
			Assert.Equal("Settings", HockeyApp.MetricsManager.Events.Last().Key);
		}
	}
}
