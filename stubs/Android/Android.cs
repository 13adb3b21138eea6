/*
 * Stand-in for the parts of Android (Mono.Android) that the head calls: application, activity and
 * service classes with their lifecycle, contexts, intents, bundles, notifications and toasts.
 * What a phone would show is printed.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ApplicationAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ServiceAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
	}

	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}

	public class Application : Context
	{
		/// <summary>
		/// The running application's context.
		/// </summary>
		public static Context Context { get; internal set; }

		readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

		public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
		{
			Context = this;
		}

		public override Context ApplicationContext => this;

		public virtual void OnCreate()
		{
		}

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
		{
			callbacks.Add(callback);
		}

		internal void Notify(Action<IActivityLifecycleCallbacks> call)
		{
			foreach (var callback in callbacks)
				call(callback);
		}

		/// <summary>
		/// Android's interface also declares paused, stopped, save-instance-state and destroyed
		/// callbacks; this stub has only these three, and its OnPause notifies no one.
		/// </summary>
		public interface IActivityLifecycleCallbacks
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityStarted(Activity activity);
			void OnActivityResumed(Activity activity);
		}
	}

	public class Activity : Context
	{
		public Application Application { get; set; }

		public override Context ApplicationContext => Application;

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			Application?.Notify(c => c.OnActivityCreated(this, savedInstanceState));
		}

		protected virtual void OnStart()
		{
			Application?.Notify(c => c.OnActivityStarted(this));
		}

		protected virtual void OnResume()
		{
			Application?.Notify(c => c.OnActivityResumed(this));
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
		}

		// The device calls the lifecycle as Android does.
		public void PerformCreate(Bundle bundle) => OnCreate(bundle);
		public void PerformStart() => OnStart();
		public void PerformResume() => OnResume();
		public void PerformPause() => OnPause();
		public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
	}

	public class Service : Context
	{
		public override Context ApplicationContext => Application.Context;
	}

	public class Notification
	{
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public int SmallIcon { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
		public bool AutoCancel { get; internal set; }
	}

	public enum PendingIntentFlags
	{
		OneShot = 1073741824,
		UpdateCurrent = 134217728
	}

	public class PendingIntent
	{
		public Intent Intent { get; private set; }

		static readonly Dictionary<(int, Type), PendingIntent> made = new Dictionary<(int, Type), PendingIntent>();

		/// <summary>
		/// As on Android, a request code already used for the same activity gives back the pending
		/// intent made first, with its extras, unless UpdateCurrent is asked for.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			lock (made)
			{
				// Only the request code and the activity class are compared here, and OneShot is
				// ignored; on Android the intent's action, data and categories also count, and a
				// one-shot pending intent can be sent only once.
				if (!made.TryGetValue((requestCode, intent.Type), out var pending) || flags.HasFlag(PendingIntentFlags.UpdateCurrent))
					made[(requestCode, intent.Type)] = pending = new PendingIntent { Intent = intent };
				return pending;
			}
		}
	}

	/// <summary>
	/// Keeps and prints the notifications posted.
	/// </summary>
	public class NotificationManager
	{
		static readonly NotificationManager Instance = new NotificationManager();

		/// <summary>
		/// Whether the user allows the app's notifications in the device's settings.
		/// </summary>
		public static bool NotificationsEnabled { get; set; } = true;

		public List<KeyValuePair<int, Notification>> Posted { get; } = new List<KeyValuePair<int, Notification>>();

		public static NotificationManager FromContext(Context context) => Instance;

		public bool AreNotificationsEnabled() => NotificationsEnabled;

		/// <summary>
		/// Every post is appended, even with an id already used; on Android a second post with the
		/// same id replaces the notification shown.
		/// </summary>
		public void Notify(int id, Notification notification)
		{
			lock (Posted)
				Posted.Add(new KeyValuePair<int, Notification>(id, notification));
			Xamarin.Forms.Platform.Android.Screen.Print($"[notification {id}] {notification.Title}: {notification.Text}");
		}
	}
}

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public abstract Context ApplicationContext { get; }

		public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearTop = 67108864,
		NewTask = 268435456
	}

	public class Intent
	{
		/// <summary>
		/// The context is ignored; on Android it supplies the package of the activity the intent
		/// targets.
		/// </summary>
		public Intent(Context context, Type type)
		{
			Type = type;
		}

		public Type Type { get; }
		public ActivityFlags Flags { get; private set; }
		public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent PutExtra(string name, string value)
		{
			Extras[name] = value;
			return this;
		}
	}
}

namespace Android.Content.Res
{
	public class Resources
	{
		public Android.Util.DisplayMetrics DisplayMetrics => Android.Util.DisplayMetrics.Screen;
	}
}

namespace Android.Util
{
	public class DisplayMetrics
	{
		/// <summary>
		/// The device's screen.
		/// </summary>
		public static DisplayMetrics Screen { get; set; } = new DisplayMetrics { HeightPixels = 1920, Density = 2.625f };

		public int HeightPixels { get; set; }
		public float Density { get; set; }
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128,
		KeyboardHidden = 32
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Portrait = 1
	}

	public enum LaunchMode
	{
		Multiple,
		SingleTop
	}

	public enum Permission
	{
		Denied = -1,
		Granted = 0
	}
}

namespace Android.OS
{
	public class Bundle
	{
		public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

		public void PutString(string key, string value)
		{
			Values[key] = value;
		}
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21,
		N = 24,
		O = 26
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// The device runs Android 8.0.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
		}
	}
}

namespace Android.Media
{
	/// <summary>
	/// The head imports this namespace and calls nothing in it.
	/// </summary>
	public static class RingtoneManager
	{
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		public Color(int argb)
		{
			ToArgb = argb;
		}

		public int ToArgb { get; }
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable
	{
	}
}
