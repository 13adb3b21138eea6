/*
 * Turns each incoming Firebase message into a notification. The message's data pairs are copied as
 * extras onto an intent for MainActivity, which is wrapped in a pending intent and posted with the
 * notification part's title and body. Tapping the notification opens MainActivity with those
 * extras and dismisses the notification.
 */
namespace PellaRel.Droid
{
    using Android.App;
    using Android.Content;
    using Firebase.Messaging;
    using Android.OS;
    using Android.Support.V4.App;
    using Android.Media;

    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            var data = message.Data;
            var notification = message.GetNotification();

            var title = notification?.Title;
            var body = notification?.Body;

            var intent = new Intent(this, typeof(MainActivity));

            intent.AddFlags(ActivityFlags.ClearTop);

            foreach (string key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            // The same id is used both as the pending intent's request code and as the
            // notification's id.
            var id = MySettings.GetUniqueNotificationId();
            var pendingIntent = PendingIntent.GetActivity(this, id, intent, PendingIntentFlags.OneShot);

            var notificationBuilder = new NotificationCompat.Builder(this)
                .SetSmallIcon(Resource.Drawable.notify)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetContentIntent(pendingIntent)
                .SetAutoCancel(true);

            // From Lollipop on, the silhouette icon replaces the icon set above.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                notificationBuilder.SetSmallIcon(Resource.Drawable.notify_silhouette);
            }

            var notificationManager = NotificationManager.FromContext(this);
            notificationManager.Notify(id, notificationBuilder.Build());
        }
    }
}
