/*
 * Tracks the foreground activity for the whole app. OnCreate registers this application object for
 * activity lifecycle callbacks, and each activity that is then created, started or resumed is
 * written to CrossCurrentActivity's shared Current.Activity, so the activity that most recently
 * reached any of these steps is the one stored.
 */
namespace PellaRel.Droid
{
    using System;
    using Android.App;
    using Android.OS;
    using Android.Runtime;
    using Plugin.CurrentActivity;

    /// <summary>
    /// Keeps the current activity for the plug-ins that need it (Facebook, Firebase analytics).
    /// </summary>
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        /// <summary>
        /// Resuming sets it again, so going back to an activity that was created earlier makes it
        /// current once more.
        /// </summary>
        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
    }
}
