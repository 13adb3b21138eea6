/*
 * DependencyService hands out this class for IHockeyAppCrashes. OptOut sets a static flag that
 * ShouldAutoUploadCrashes reads, so crashes are uploaded automatically only while no opt-out is
 * set.
 */
[assembly: Xamarin.Forms.Dependency(typeof(PellaRel.Droid.MyCrashManagerListener))]
namespace PellaRel.Droid
{
    using Android.App;
    using Firebase.Iid;
    using Xamarin.Forms;
    using Android.Content;
    using Android.Graphics;
    using Firebase.Messaging;
    using Android.OS;
    using Android.Support.V4.App;
    using Android.Media;
    using HockeyApp.Android.Metrics;
    using HockeyApp.Android;

    public class MyCrashManagerListener : CrashManagerListener, IHockeyAppCrashes
    {
        private static bool Disabled;

        public override bool ShouldAutoUploadCrashes()
        {
            return !Disabled;
        }

        /// <summary>
        /// Called without an argument, it clears the opt-out.
        /// </summary>
        public static void OptOut(bool optout = false)
        {
            Disabled = optout;
        }

        void IHockeyAppCrashes.OptOut(bool optout)
        {
            OptOut(optout);
        }
    }
}
