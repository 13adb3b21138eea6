/*
 * Stand-ins for the Android services and SDKs that the head calls: Google Play services and ads,
 * Firebase (analytics, instance id, messaging), Facebook sign-in, HockeyApp, Plugin.CurrentActivity
 * and the Android parts of the plug-ins. Analytics and ads record what they are sent; Facebook
 * grants a login with a fresh access token; Firebase issues one push token per install.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
	public static class ConnectionResult
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
	}

	public class GoogleApiAvailability
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		/// <summary>
		/// Whether the device has Google Play services.
		/// </summary>
		public static bool Available { get; set; } = true;

		public int IsGooglePlayServicesAvailable(Context context) => Available ? ConnectionResult.Success : ConnectionResult.ServiceMissing;

		/// <summary>
		/// Only ServiceMissing counts as resolvable here, whereas Google Play services also treats
		/// codes such as an update being required or the services being disabled as resolvable.
		/// </summary>
		public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing;
	}
}

namespace Android.Gms.Ads
{
	public static class MobileAds
	{
		public static string AppId { get; private set; }

		public static void Initialize(Context context, string appId) => AppId = appId;
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class AdView : Android.Views.View
	{
		/// <summary>
		/// The ad requests made by all banners.
		/// </summary>
		public static List<string> Requests { get; } = new List<string>();

		public AdView(Context context) : base(context)
		{
		}

		public AdSize AdSize { get; set; }
		public string AdUnitId { get; set; }

		public void LoadAd(AdRequest request)
		{
			// No ad is fetched and no ad listener is called; a valid request only records its ad
			// unit id in Requests.
			if (AdSize == null || string.IsNullOrEmpty(AdUnitId))
				throw new Java.Lang.IllegalStateException("The ad size and ad unit ID must be set before loadAd is called.");
			lock (Requests)
				Requests.Add(AdUnitId);
		}
	}
}

namespace Firebase.Analytics
{
	public class FirebaseAnalytics
	{
		static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();

		public bool CollectionEnabled { get; private set; } = true;
		public string CurrentScreen { get; private set; }

		/// <summary>
		/// The events logged, with their parameters.
		/// </summary>
		public List<KeyValuePair<string, Bundle>> Events { get; } = new List<KeyValuePair<string, Bundle>>();

		public static FirebaseAnalytics GetInstance(Context context) => Instance;

		public void LogEvent(string name, Bundle parameters)
		{
			if (!CollectionEnabled)
				return;
			lock (Events)
				Events.Add(new KeyValuePair<string, Bundle>(name, parameters));
		}

		public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride)
		{
			if (CollectionEnabled)
				CurrentScreen = screenName;
		}

		public void SetAnalyticsCollectionEnabled(bool enabled) => CollectionEnabled = enabled;
	}
}

namespace Firebase.Iid
{
	public class FirebaseInstanceId
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

		static string TokenFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "pellarel.fcm-token");

		/// <summary>
		/// The install's push token; null until it is issued.
		/// </summary>
		public string Token => File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : null;

		/// <summary>
		/// Issues the install's push token; false when it has one already.
		/// </summary>
		public bool IssueToken()
		{
			if (Token != null)
				return false;
			File.WriteAllText(TokenFile, Guid.NewGuid().ToString("N"));
			return true;
		}
	}

	public class FirebaseInstanceIdService : Service
	{
		public virtual void OnTokenRefresh()
		{
		}
	}
}

namespace Firebase.Messaging
{
	public class RemoteMessage
	{
		public RemoteMessage(IDictionary<string, string> data, string title, string body)
		{
			Data = data;
			// A data-only message has no notification, as on Android.
			notification = title == null && body == null ? null : new Notification { Title = title, Body = body };
		}

		readonly Notification notification;

		public IDictionary<string, string> Data { get; }

		public Notification GetNotification() => notification;

		public class Notification
		{
			public string Title { get; set; }
			public string Body { get; set; }
		}
	}

	public class FirebaseMessagingService : Service
	{
		public virtual void OnMessageReceived(RemoteMessage message)
		{
		}
	}
}

namespace Xamarin.Facebook
{
	public class FacebookSdk
	{
		public static bool IsInitialized { get; private set; }

		public static void SdkInitialize(Context context) => IsInitialized = true;
	}

	public class AccessToken : Java.Lang.Object
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string Token { get; internal set; }
	}

	public class FacebookException : Exception
	{
	}

	public interface IFacebookCallback
	{
		void OnCancel();
		void OnError(FacebookException error);
		void OnSuccess(Java.Lang.Object result);
	}

	public interface ICallbackManager
	{
		bool OnActivityResult(int requestCode, int resultCode, Intent data);
	}

	public static class CallbackManagerFactory
	{
		public static ICallbackManager Create() => new Login.LoginManager.CallbackManager();
	}
}

namespace Xamarin.Facebook.Login
{
	public class LoginResult : Java.Lang.Object
	{
		public AccessToken AccessToken { get; internal set; }
	}

	public class LoginManager
	{
		public const int RequestCode = 64206;

		public static LoginManager Instance { get; } = new LoginManager();

		internal class CallbackManager : ICallbackManager
		{
			internal readonly List<IFacebookCallback> Callbacks = new List<IFacebookCallback>();

			public bool OnActivityResult(int requestCode, int resultCode, Intent data)
			{
				if (requestCode != RequestCode)
					return false;
				foreach (var callback in Callbacks)
				{
					if (resultCode == (int)Result.Ok)
						callback.OnSuccess(new LoginResult { AccessToken = AccessToken.CurrentAccessToken });
					else
						callback.OnCancel();
				}
				return true;
			}
		}

		public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
		{
			((CallbackManager)callbackManager).Callbacks.Add(callback);
		}

		/// <summary>
		/// The user grants the login: a fresh access token is issued and the activity gets the
		/// result, as when the Facebook screen closes.
		/// </summary>
		public void LogInWithReadPermissions(Activity activity, IEnumerable<string> permissions)
		{
			// The permissions are ignored and no Facebook screen is shown, so the login always
			// succeeds.
			AccessToken.CurrentAccessToken = new AccessToken { Token = "fb-" + Guid.NewGuid().ToString("N") };
			Xamarin.Forms.Platform.Android.Screen.Print("[facebook] login granted");
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() => activity.PerformActivityResult(RequestCode, Result.Ok, null));
		}

		public void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}
	}
}

namespace Xamarin.Facebook.AppEvents
{
	public static class AppEventsLogger
	{
		public static int Activations { get; private set; }

		public static void ActivateApp(Application application) => Activations++;
	}
}

namespace HockeyApp.Android
{
	public class CrashManagerListener : Java.Lang.Object
	{
		public virtual bool ShouldAutoUploadCrashes() => false;
	}

	public static class CrashManager
	{
		public static CrashManagerListener Listener { get; private set; }

		/// <summary>
		/// The context and app id are ignored and nothing is sent, where HockeyApp would look for
		/// stored crash reports to upload.
		/// </summary>
		public static void Register(Context context, string appId, CrashManagerListener listener) => Listener = listener;
	}
}

namespace HockeyApp.Android.Metrics
{
	public static class MetricsManager
	{
		public static string AppId { get; private set; }

		public static void Register(Application application, string appId) => AppId = appId;
	}
}

namespace Plugin.CurrentActivity
{
	public class CurrentActivity
	{
		public Activity Activity { get; set; }
	}

	public static class CrossCurrentActivity
	{
		public static CurrentActivity Current { get; } = new CurrentActivity();
	}
}

namespace Plugin.InAppBilling
{
	public static class InAppBillingImplementation
	{
		/// <summary>
		/// The body is empty, so purchase results are dropped, unlike the plug-in.
		/// </summary>
		public static void HandleActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}
	}
}

namespace Plugin.Permissions
{
	public class PermissionsImplementation
	{
		public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

		/// <summary>
		/// The body is empty, so permission results are dropped and no pending permission request
		/// completes, unlike the plug-in.
		/// </summary>
		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
		}
	}
}

namespace FormsToolkit.Droid
{
	public static class Toolkit
	{
		public static void Init()
		{
		}
	}
}

namespace ImageCircle.Forms.Plugin.Droid
{
	public static class ImageCircleRenderer
	{
		public static void Init()
		{
		}
	}
}

namespace CarouselView.FormsPlugin.Android
{
	public static class CarouselViewRenderer
	{
		public static void Init()
		{
		}
	}
}

namespace Xamarin
{
	public static class FormsMaps
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(Activity activity, Bundle bundle) => IsInitialized = true;
	}
}
