/*
 * The device launcher's phone: it starts the app as Android does. It creates the [Application]
 * class, then the launcher activity, and calls OnCreate, OnStart and OnResume in that order on one
 * main-thread loop; at the first start of an install it issues the push token and calls the app's
 * INSTANCE_ID_EVENT service; it delivers push messages to the app's MESSAGING_EVENT service.
 */
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;
using Firebase.Iid;
using Firebase.Messaging;
using Xamarin.Forms.Platform.Android;

namespace PellaRel.Device
{
	public class Phone
	{
		readonly Assembly app = typeof(PellaRel.Droid.MainActivity).Assembly;

		public MainLoop Loop { get; private set; }
		public Application Application { get; private set; }
		public FormsAppCompatActivity Activity { get; private set; }

		public static Phone Start()
		{
			var phone = new Phone();
			phone.Loop = new MainLoop();
			phone.Loop.Run(phone.Launch);
			return phone;
		}

		void Launch()
		{
			// Android gives each app its own files folder, the app's personal folder.
			Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
			LayoutInflater.ResourceClass = app.GetTypes().First(t => t.Name == "Resource");

			var applicationType = app.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
			Screen.Print($"[device] starting {applicationType.Name}");
			Application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			Application.OnCreate();

			var activityType = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Screen.Print($"[device] starting {activityType.Name}");
			Activity = (FormsAppCompatActivity)Activator.CreateInstance(activityType);
			Activity.Application = Application;
			Activity.PerformCreate(null);
			Activity.PerformStart();
			Activity.PerformResume();

			if (FirebaseInstanceId.Instance.IssueToken())
				Service<FirebaseInstanceIdService>("com.google.firebase.INSTANCE_ID_EVENT").OnTokenRefresh();
		}

		T Service<T>(string action)
		{
			var type = app.GetTypes().First(t => typeof(T).IsAssignableFrom(t)
				&& t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
			return (T)Activator.CreateInstance(type);
		}

		/// <summary>
		/// Delivers a push message to the app, as Android does when one arrives.
		/// </summary>
		public void ReceivePush(RemoteMessage message)
		{
			Loop.Run(() => Service<FirebaseMessagingService>("com.google.firebase.MESSAGING_EVENT").OnMessageReceived(message));
		}

		/// <summary>
		/// The user leaves the app: the activity is paused.
		/// </summary>
		public void Pause() => Loop.Run(Activity.PerformPause);

		/// <summary>
		/// The user comes back to the app: the activity is started and resumed again.
		/// </summary>
		public void Resume() => Loop.Run(() =>
		{
			Activity.PerformStart();
			Activity.PerformResume();
		});

		public void Stop() => Loop.Stop();
	}
}
