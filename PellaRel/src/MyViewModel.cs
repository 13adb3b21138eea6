/*
 * Base view model for the app's pages. It resolves the store, user, premium and authentication
 * services and re-raises change notifications from the shared settings object under its own
 * property names. It also runs the sync. Init registers the concrete implementations and must run
 * before the first view model is built, because the property initializers resolve the services
 * during construction.
 */
using System;
using System.Net.Http;
using MvvmHelpers;
using Xamarin.Forms;

namespace PellaRel
{
	public class MyViewModel : BaseViewModel
	{
		private static bool initialized;

		public MySettings Settings => MySettings.Current;

		protected IStoreManager StoreManager { get; } = DependencyService.Get<IStoreManager>();
		protected IUserManager UserManager { get; } = DependencyService.Get<IUserManager>();
		protected IPremiumManager PremiumManager { get; } = DependencyService.Get<IPremiumManager>();
		protected IAuthentication Authentication { get; } = DependencyService.Get<IAuthentication>();
		private bool isConnected = true;
		private bool isNotConnected;

		public MyViewModel()
		{
			isConnected = Settings.IsConnected;
			isNotConnected = !isConnected;

			// Each derived property below reads the settings, so a settings change is re-raised
			// under every name that depends on it; a sign-in, for example, refreshes five bound
			// properties at once.
			Settings.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == "ServeAds")
				{
					OnPropertyChanged("ServeAds");
				}
				if (e.PropertyName == "IsConnected")
				{
					IsConnected = Settings.IsConnected;
				}
				if (e.PropertyName == "IsLoggedIn" || e.PropertyName == "UserProfile")
				{
					OnPropertyChanged("IsLoggedIn");
					OnPropertyChanged("IsNotLoggedIn");
					OnPropertyChanged("LoginText");
					OnPropertyChanged("CurrentUser");
					OnPropertyChanged("ShowPrivacyHint");
				}
				if (e.PropertyName == "LastSync")
				{
					OnPropertyChanged("LastSync");
				}
				if (e.PropertyName == "SeenPrivacyHint")
				{
					OnPropertyChanged("ShowPrivacyHint");
				}
			};
		}

		public static void Init()
		{
			if (initialized) return;
			initialized = true;

			DependencyService.Register<IStore<Category>, CategoryStore>();
			DependencyService.Register<IStore<Filter>, FilterStore>();
			DependencyService.Register<IPaginatedStore<Incident>, IncidentStore>();
			DependencyService.Register<IStore<Road>, RoadStore>();
			DependencyService.Register<IStore<State>, StateStore>();
			DependencyService.Register<IStoreManager, MyStoreManager>();
			DependencyService.Register<IUserManager, MyUserManager>();
			DependencyService.Register<IPremiumManager, MyPremiumManager>();
			DependencyService.Register<IAuthentication, MyAuthentication>();
		}

		public bool ServeAds => Settings.ServeAds;

		public bool IsConnected
		{
			get { return isConnected; }
			// Setting either flag sets the other to its opposite, and SetProperty returns false
			// when nothing changed, which ends the round trip. Setting IsConnected from true to
			// false sets IsNotConnected to true, which sets IsConnected to false again; that finds
			// no change and stops.
			set
			{
				if (SetProperty(ref isConnected, value))
					IsNotConnected = !isConnected;
			}
		}

		public bool IsNotConnected
		{
			get { return isNotConnected; }
			set
			{
				if (SetProperty(ref isNotConnected, value))
					IsConnected = !isNotConnected;
			}
		}

		public bool IsLoggedIn => Settings.IsLoggedIn;
		public bool IsNotLoggedIn => !Settings.IsLoggedIn;

		public string LoginText => Settings.IsLoggedIn ? Resx.Resources.SignOutLabel : Resx.Resources.SignInLabel;

		/// <summary>
		/// When signed out, bindings get User.Default and the user manager is not asked.
		/// </summary>
		public User CurrentUser => Settings.IsLoggedIn ? UserManager.CurrentUser : User.Default;

		public DateTime LastSync => Settings.LastSync;

		public bool ShowPrivacyHint => !Settings.IsLoggedIn && !Settings.SeenPrivacyHint;

		public bool OptOutAnalytics => Settings.OptOutAnalytics;

		public bool OptOutCrashes => Settings.OptOutCrashes;

		public async System.Threading.Tasks.Task SyncAsync()
		{
			try
			{
				// User and premium syncs run only when signed in and are started without awaiting,
				// so only the store sync is awaited here.
				if (Settings.IsLoggedIn)
				{
					UserManager.SyncAsync();
					PremiumManager.SyncAsync();
				}
				await StoreManager.SyncAsync(Settings.IsLoggedIn);
			}
			catch (HttpRequestException responseException)
			{
				// A failed HTTP request marks the app offline, which also raises IsNotConnected
				// through the setter; other failures are only logged.
				IsConnected = false;
				App.Logger.TrackException(responseException);
			}
			catch (Exception ex)
			{
				App.Logger.TrackException(ex);
			}
		}

		public void Logout()
		{
			Authentication.Logout(true);
		}
	}
}
