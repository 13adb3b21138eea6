/*
 * Android service that receives Firebase instance ID refreshes. Each new token is stored in
 * settings with push turned on, and the device is then registered again through the
 * IPushNotifications service.
 */
namespace PellaRel.Droid
{
    using Android.App;
    using Firebase.Iid;
    using Xamarin.Forms;

    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseInstanceIdService : FirebaseInstanceIdService
    {
        public override void OnTokenRefresh()
        {
            var refreshToken = FirebaseInstanceId.Instance.Token;

            MySettings.Current.DeviceToken = refreshToken;
            MySettings.Current.PushEnabled = true;

            DependencyService.Get<IPushNotifications>().RegisterDevice();
        }
    }
}
