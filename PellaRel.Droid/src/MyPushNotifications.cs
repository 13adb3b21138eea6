/*
 * Android push state, handed out through DependencyService. Init must run with the main activity
 * before IsRegistered is read, because IsRegistered uses the stored application context. Register
 * only records an attempt in the settings, and Unregister clears the stored token and push flag.
 */
[assembly: Xamarin.Forms.Dependency(typeof(PellaRel.Droid.MyPushNotifications))]
namespace PellaRel.Droid
{
    using Android.App;
    using Android.Content;
    using Android.OS;

    public class MyPushNotifications : PellaRel.MyPushNotifications
    {
        static Activity MainActivity;
        static Context MainContext;

        public override bool IsRegistered
        {
            get
            {
               var isEnabled = true;
                // Before Android N the system check is skipped, so a stored device token alone
                // counts as registered.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    isEnabled = NotificationManager.FromContext(MainContext).AreNotificationsEnabled();
                }
                return MySettings.Current.DeviceToken != null && isEnabled;
            }
        }

        public static void Init(Activity activity)
        {
            MainActivity = activity;
            MainContext = activity.ApplicationContext;
        }

        public override void Register()
        {
            MySettings.Current.PushAttempted = true;
        }

        public override void Unregister()
        {
            MySettings.Current.PushEnabled = false;
            MySettings.Current.DeviceToken = null;
        }
    }
}
