/*
 * Sends events and screen names to Firebase Analytics through the IFirebaseAnalytics interface
 * registered with DependencyService. The Firebase instance is looked up from the application
 * context on every use.
 */
using Android.OS;
using Firebase.Analytics;

[assembly: Xamarin.Forms.Dependency(typeof(PellaRel.Droid.MyFirebaseAnalytics))]

namespace PellaRel.Droid
{
    public class MyFirebaseAnalytics : IFirebaseAnalytics
    {
        private FirebaseAnalytics Analytics
        {
            get { return FirebaseAnalytics.GetInstance(Android.App.Application.Context); }
        }

        public void TrackEvent(string identifier, string key = null, string value = null)
        {
            var bundle = new Bundle();
            // Null arguments are left out of the bundle, so an event carries none, one or both
            // parameters.
            if (key != null) bundle.PutString("key", key);
            if (value != null) bundle.PutString("value", value);

            Analytics.LogEvent(identifier, bundle);
        }

        public void TrackPage(string identifier, string id = null)
        {
            // For example, identifier "news" with id "42" is logged as screen "news-42" against
            // the current activity.
            if (id != null) identifier += "-" + id;
            var current = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            Analytics.SetCurrentScreen(current, identifier, null);
        }

        public void OptOut(bool optout = true)
        {
            // Inverted: OptOut(true) turns collection off and OptOut(false) turns it on.
            Analytics.SetAnalyticsCollectionEnabled(!optout);
        }
    }
}
