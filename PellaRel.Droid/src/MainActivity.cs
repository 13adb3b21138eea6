/*
 * Single portrait launcher activity that starts the Xamarin.Forms app on Android. OnCreate sets
 * the tab and toolbar layouts and starts HockeyApp metrics and crash reporting with the user's
 * opt-out settings. It then initialises the Facebook SDK, Forms and its plugins, Firebase
 * Analytics and Mobile Ads, and loads App. After that, when Google Play Services are usable, it
 * applies the stored push registration state. Activity and permission results are forwarded to the
 * in-app billing, Facebook and permissions plugins, which complete their pending requests from
 * them.
 */
namespace PellaRel.Droid
{
    using Xamarin.Forms.Platform.Android;
    using Android.App;
    using Android.Content.PM;
    using System;
    using Android.Runtime;
    using Android.OS;
    using Plugin.InAppBilling;
    using Xamarin.Facebook;
    using Xamarin.Facebook.AppEvents;
    using HockeyApp.Android.Metrics;
    using HockeyApp.Android;
    using HockeyApp;
    using Xamarin.Forms;
    using ImageCircle.Forms.Plugin.Droid;
    using CarouselView.FormsPlugin.Android;
    using Firebase.Analytics;
    using Plugin.Permissions;
    using Android.Content;
    using PellaRel.Resx;
    using Android.Gms.Ads;

    [Activity(Label = "PellaRel", Icon = "@drawable/icon", MainLauncher = true,
         Theme = "@style/MyTheme",
         ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation,
         ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity
    {
        private const string HockeyAppId = "YOUR_HOCKEYAPP_APP_ID";
        private const string AdMobAppId = "YOUR_ADMOB_APP_ID";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Assigned ahead of base.OnCreate and LoadApplication so the Forms activity uses these
            // layouts for its tab bar and toolbar.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            // HockeyApp is skipped when the ID is blank. Otherwise the analytics and crash opt-out
            // settings are applied right after each registration.
            if (!string.IsNullOrWhiteSpace(HockeyAppId))
            {
                HockeyApp.Android.Metrics.MetricsManager.Register(Application, HockeyAppId);
                HockeyApp.MetricsManager.Disabled = MySettings.Current.OptOutAnalytics;
                CrashManager.Register(this, HockeyAppId, new MyCrashManagerListener());
                MyCrashManagerListener.OptOut(MySettings.Current.OptOutCrashes);
            }

            FacebookSdk.SdkInitialize(this.ApplicationContext);

            // Forms.Init comes before the toolkit, renderer and maps initialisers and before new
            // App(), all of which use Forms.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            FormsToolkit.Droid.Toolkit.Init();

            ImageCircleRenderer.Init();
            CarouselViewRenderer.Init();

            Xamarin.FormsMaps.Init(this, savedInstanceState);

            FirebaseAnalytics.GetInstance(this);
            MobileAds.Initialize(this.ApplicationContext, AdMobAppId);

            LoadApplication(new App());

            // Push setup runs only after LoadApplication, and only when Play Services are
            // available. Any exception from it is logged through App.Logger rather than ending
            // OnCreate.
            if (IsPlayServicesAvailable())
            {
                MyPushNotifications.Init(this);

                try
                {
                    var pushNotifications = DependencyService.Get<IPushNotifications>();
                    // When IsRegistered is true the device is registered again on each launch;
                    // otherwise it is unregistered.
                    if (pushNotifications.IsRegistered)
                    {
                        pushNotifications.RegisterDevice();
                    }
                    else
                    {
                        pushNotifications.UnregisterDevice();
                    }
                }
                catch (Exception ex)
                {
                    App.Logger.TrackException(ex);
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, so each return to the activity is reported to Facebook app
            // events.
            AppEventsLogger.ActivateApp(Application);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Returns true only for ConnectionResult.Success. For errors the user can resolve, a long
        /// toast is posted to the main thread first; other errors return false without any message.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            var resultCode = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != Android.Gms.Common.ConnectionResult.Success)
            {
                if (Android.Gms.Common.GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    Device.BeginInvokeOnMainThread(() =>
                        Android.Widget.Toast.MakeText(this, PellaRel.Resx.Resources.AndroidGooglePlayServicesUnavailableToast, Android.Widget.ToastLength.Long).Show());
                }
                return false;
            }

            return true;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Purchase results go to the billing plugin. Facebook login results go to MyFacebook's
            // callback manager, which completes the pending Login task.
            InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
            MyFacebook.HandleActivityResult(requestCode, (int)resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Lets the permissions plugin finish its pending permission requests.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
