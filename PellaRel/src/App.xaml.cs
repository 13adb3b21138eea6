/*
 * Starts the app and keeps its runtime hooks in step with the app lifecycle. The constructor sets
 * culture, settings, storage, the server client, the shared view model and a platform root page.
 * OnResume, also reached from OnStart and OnSecondResume, checks permissions, starts connectivity
 * and location listening, and subscribes messaging handlers for dialogs, modal navigation and
 * syncs. OnSleep removes those hooks again. The initialized flag keeps the two sides paired, and
 * shared settings hold what the handlers and event callbacks write.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FormsToolkit;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Position = Plugin.Geolocator.Abstractions.Position;

namespace PellaRel
{
	public partial class App : Application
	{
		/// <summary>
		/// Built on the first read of Logger and reused afterwards; the favorite and consent
		/// services below follow the same lazy pattern.
		/// </summary>
		static ILogger logger;
		public static ILogger Logger
		{
			get { return logger ?? (logger = new MyLogger()); }
		}

		static IFavoriteService favoriteService;
		public static IFavoriteService FavoriteService
		{
			get { return favoriteService ?? (favoriteService = new FavoriteService()); }
		}

		static IConsentService consentService;
		public static IConsentService ConsentService
		{
			get { return consentService ?? (consentService = new ConsentService()); }
		}

		public App()
		{
			InitializeComponent();

			if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
			{
				// initialize the resource set for localized versions
				var ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
				// Sets the culture used by resource lookups so localized strings follow the
				// device, then hands the same culture to the ILocalize implementation.
				Resx.Resources.Culture = ci;
				DependencyService.Get<ILocalize>().SetLocale(ci);
			}

			// reset settings
			MySettings.Current.CurrentFilter = MySettings.Current.AppStartFilter;

			// database
			Database.Init(Keys.DatabaseName);

			// prepare shared viewmodel; it registers the IAuthentication that ApiClient resolves
			MyViewModel.Init();

			// api; the setting PELLAREL_API_URL points it at another server
			Api.Init(Environment.GetEnvironmentVariable("PELLAREL_API_URL") ?? "https://api.pellarel.example/", Keys.ApiVersion);

			// Only Android and iOS get a root page; elsewhere MainPage stays unset, and the
			// navigation handlers then find no Navigation and return early.
			switch (Device.RuntimePlatform)
			{
				case Device.Android:
					MainPage = new RootPageAndroid();
					break;
				case Device.iOS:
					MainPage = new RootPageiOS();
					break;
			}
		}

		/// <summary>
		/// True from a completed OnResume setup until the next OnSleep; both methods check it
		/// first, so repeated calls neither subscribe nor unsubscribe twice.
		/// </summary>
		bool initialized;
		protected override void OnStart()
		{
			// Handle when your app starts
			OnResume();
		}

		/// <summary>
		/// Records whether the geolocator was started here, so OnSleep stops it only in that case
		/// and OnResume does not start it again.
		/// </summary>
		bool locationListening;
		protected override async void OnSleep()
		{
			if (!initialized)
				return;

			initialized = false;

			// unsubscribe
			MessagingService.Current.Unsubscribe("initial_sync");
			// Every name subscribed in OnResume is removed here, including the typed dialog
			// handlers, so the next OnResume can subscribe without duplicates.
			MessagingService.Current.Unsubscribe("regular_sync");
			MessagingService.Current.Unsubscribe<string>("navigate_consent");
			MessagingService.Current.Unsubscribe("navigate_login");
			MessagingService.Current.Unsubscribe("navigate_profile");
			MessagingService.Current.Unsubscribe("navigate_walkthrough");
			MessagingService.Current.Unsubscribe<MessagingServiceChoice>("choice");
			MessagingService.Current.Unsubscribe<MessagingServiceQuestion>("question");
			MessagingService.Current.Unsubscribe<MessagingServiceAlert>("message");

			CrossConnectivity.Current.ConnectivityChanged -= ConnectivityChanged;
			if (locationListening)
			{
				await CrossGeolocator.Current.StopListeningAsync();
				CrossGeolocator.Current.PositionChanged -= PositionChanged;
				locationListening = false;
			}
		}

		/// <summary>
		/// Limits the walkthrough check to the first OnResume of this App instance.
		/// </summary>
		bool firstRun = true;
		protected override async void OnResume()
		{
			if (initialized)
				return;

			initialized = true;

			// Seeds IsConnected before subscribing, since ConnectivityChanged reports only later
			// changes.
			MySettings.Current.IsConnected = CrossConnectivity.Current.IsConnected;
			CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;

			// Both permission states are broadcast on every resume, so subscribers receive the
			// current values each time the app becomes active.
			var pushPermission = DependencyService.Get<IPushNotifications>().IsRegistered;
			var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
			var locPermission = status == PermissionStatus.Granted;
			MessagingService.Current.SendMessage("permission_location", locPermission);
			MessagingService.Current.SendMessage("permission_push", pushPermission);

			if (locPermission && !locationListening)
			{
				// TimeSpan(long) takes ticks, so the minimum time here is 60 ticks; a minimum
				// distance of 0 lets every reported position reach PositionChanged.
				await CrossGeolocator.Current.StartListeningAsync(new TimeSpan(60), 0, false);
				CrossGeolocator.Current.PositionChanged += PositionChanged;
				locationListening = true;
			}

			// subscribe
			MessagingService.Current.Subscribe<MessagingServiceAlert>("message", async (m, message) =>
			{
				// If there is no application or main page, the chain yields null and the alert is
				// dropped without calling OnCompleted.
				var task = Application.Current?.MainPage?.DisplayAlert(message.Title, message.Message, message.Cancel);
				if (task == null)
					return;

				await task;
				message?.OnCompleted?.Invoke();
			});

			MessagingService.Current.Subscribe<MessagingServiceQuestion>("question", async (m, question) =>
			{
				// The two-button alert returns true for Positive and false for Negative, and that
				// bool is passed to OnCompleted.
				var task = Application.Current?.MainPage?.DisplayAlert(question.Title, question.Question, question.Positive, question.Negative);
				if (task == null)
					return;

				var result = await task;
				question?.OnCompleted?.Invoke(result);
			});

			MessagingService.Current.Subscribe<MessagingServiceChoice>("choice", async (m, choice) =>
			{
				var task = Application.Current?.MainPage?.DisplayActionSheet(choice.Title, choice.Cancel, choice.Destruction, choice.Items);
				if (task == null)
					return;

				var result = await task;
				choice?.OnCompleted?.Invoke(result);
			});

			// setup subscriptions
			MessagingService.Current.Subscribe("navigate_login", async (m) =>
			{
				// Closes the Android flyout first; the cast relies on MainPage still being the
				// RootPageAndroid set in the constructor.
				if (Device.RuntimePlatform == Device.Android)
					((RootPageAndroid)this.MainPage).IsPresented = false;

				var page = new MyNavigationPage(new LoginPage());
				var nav = Application.Current?.MainPage?.Navigation;
				if (nav == null)
					return;

				await MyNavigation.PushModalAsync(nav, page, true);
			});

			MessagingService.Current.Subscribe("navigate_walkthrough", async (m) =>
			{
                if (Device.RuntimePlatform == Device.Android)
					((RootPageAndroid)this.MainPage).IsPresented = false;

				var page = new MyNavigationPage(new WalkthroughPage());
				var nav = Application.Current?.MainPage?.Navigation;
				if (nav == null)
					return;

                // On Android the modal push waits one second after the flyout is closed.
                if (Device.RuntimePlatform == Device.Android)
				    await Task.Delay(1000);
				await MyNavigation.PushModalAsync(nav, page, true);
			});

			MessagingService.Current.Subscribe("navigate_profile", async (m) =>
			{
				if (Device.RuntimePlatform == Device.Android)
					((RootPageAndroid)this.MainPage).IsPresented = false;

				var page = new MyNavigationPage(new ProfileCreatePage());
				var nav = Application.Current?.MainPage?.Navigation;
				if (nav == null)
					return;

                if (Device.RuntimePlatform == Device.Android)
				    await Task.Delay(1000);
				await MyNavigation.PushModalAsync(nav, page, true);
			});

			MessagingService.Current.Subscribe<string>("navigate_consent", async (m, document) =>
			{
				// A null document gives nothing to show, so no page is built.
				if (document == null)
					return;
				
                if (Device.RuntimePlatform == Device.Android)
					((RootPageAndroid)this.MainPage).IsPresented = false;

				var page = new MyNavigationPage(new ConsentPage(document));
				var nav = Application.Current?.MainPage?.Navigation;
				if (nav == null)
					return;

                if (Device.RuntimePlatform == Device.Android)
				    await Task.Delay(1000);
				await MyNavigation.PushModalAsync(nav, page, true);
			});

			MessagingService.Current.Subscribe("initial_sync", async (m) =>
			{
				// run some initial synchronisations
                await DependencyService.Get<IStoreManager>().SyncAsync(MySettings.Current.IsLoggedIn).ContinueWith((arg) =>
				{
					// ContinueWith without options runs once the sync task completes in any state,
					// so LastSync is stamped even when the sync faults.
					MySettings.Current.LastSync = DateTime.UtcNow;
				});
				
				var push = DependencyService.Get<IPushNotifications>();
				if (push.IsRegistered)
					await push.RegisterDevice();
				
				// A LastSeenProfile below the current profile version, such as 0, opens profile
				// creation after the initial sync.
				if (MySettings.LastSeenProfile < Constants.ProfileVersion)
					MessagingService.Current.SendMessage("navigate_profile");
			});

			MessagingService.Current.Subscribe("regular_sync", async (m) =>
			{
				// run some regular synchronisations
				await ConsentService.CheckConsentsAsync();
                // User and premium syncs run on every regular sync.
                var synchros = new List<Task>();
                synchros.Add(DependencyService.Get<IUserManager>().SyncAsync());
                synchros.Add(DependencyService.Get<IPremiumManager>().SyncAsync());

                var didSync = false;
                // The store sync joins only when the last one is more than five minutes old. With
                // LastSync at 10:00 and the time now 10:06, 10:05 is earlier, so it runs; at 10:04
                // it is skipped.
                if (MySettings.Current.LastSync.AddMinutes(5) < DateTime.UtcNow)
                {
                    didSync = true;
                    synchros.Add(DependencyService.Get<IStoreManager>().SyncAsync(MySettings.Current.IsLoggedIn));
                }

				// The combined task is not awaited, so the profile check below runs without
				// waiting for the syncs. LastSync moves only if the store sync took part.
				Task.WhenAll(synchros).ContinueWith((done) =>
				{
					if (didSync)
					    MySettings.Current.LastSync = DateTime.UtcNow;
				});

				if (MySettings.LastSeenProfile < Constants.ProfileVersion)
					MessagingService.Current.SendMessage("navigate_profile");
			});

			// Regular syncs start on resume only for a logged-in user; the handler was subscribed
			// just above, so the message reaches it.
			if (MySettings.Current.IsLoggedIn)
				MessagingService.Current.SendMessage("regular_sync");

			if (firstRun)
			{
				// As for the profile: a value below the current walkthrough version shows it.
				if (MySettings.LastSeenWalkthrough < Constants.WalkthroughVersion)
				{
					MessagingService.Current.SendMessage("navigate_walkthrough");
				}

				firstRun = false;
			}
		}

		/// <summary>
		/// Public way to rerun the resume setup; it does nothing while initialized is still true.
		/// </summary>
		public void OnSecondResume()
		{
			OnResume();
		}

		/// <summary>
		/// Keeps the shared IsConnected setting current after the initial value taken in OnResume.
		/// </summary>
		void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			MySettings.Current.IsConnected = e.IsConnected;
		}

		/// <summary>
		/// Keeps only latitude and longitude as the last known location; the other Position fields
		/// are not stored.
		/// </summary>
		void PositionChanged(object sender, PositionEventArgs e)
		{
			var location = e.Position;
			MySettings.Current.LastKnownLocationLatitude = location.Latitude;
			MySettings.Current.LastKnownLocationLongitude = location.Longitude;
		}
	}
}
