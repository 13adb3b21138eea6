/*
 * Facebook login for Android, offered through DependencyService. One static callback manager
 * receives the activity results that MainActivity forwards through HandleActivityResult. The
 * instance registered on that manager in the constructor then completes the task handed out by
 * Login. IsLoggedIn and AccessToken read the SDK's current access token.
 */
[assembly: Xamarin.Forms.Dependency(typeof(PellaRel.Droid.MyFacebook))]
namespace PellaRel.Droid
{
    using PellaRel;
    using System.Threading.Tasks;
    using Plugin.CurrentActivity;
    using Android.Content;
    using Android.Runtime;
    using Xamarin.Facebook;
    using Xamarin.Facebook.Login;

    public class MyFacebook : Java.Lang.Object, IFacebook, IFacebookCallback
    {
        /// <summary>
        /// Static so that the static HandleActivityResult can reach it without an instance.
        /// </summary>
        private static readonly ICallbackManager _callbackManager = CallbackManagerFactory.Create();
        private TaskCompletionSource<bool> _completionSource;

        public LoginManager LoginManager => LoginManager.Instance;

        public MyFacebook()
        {
            LoginManager.RegisterCallback(_callbackManager, this);
        }

        public string AccessToken => Xamarin.Facebook.AccessToken.CurrentAccessToken?.Token;

        public bool IsLoggedIn => Xamarin.Facebook.AccessToken.CurrentAccessToken != null && Xamarin.Facebook.AccessToken.CurrentAccessToken.Token != null;

        public Task<bool> Login()
        {
            // A new completion source is created per call, and OnSuccess, OnCancel or OnError
            // finishes it.
            _completionSource = new TaskCompletionSource<bool>();
            // Opens the login flow on the current activity, asking for public_profile and email.
            LoginManager.LogInWithReadPermissions(CrossCurrentActivity.Current.Activity, new[] { "public_profile", "email" });
            return _completionSource.Task;
        }

        public Task<bool> Logout()
        {
            LoginManager.LogOut();
            // LogOut is called directly, so an already completed true task is returned.
            return Task.FromResult(true);
        }

        public static void HandleActivityResult(int requestCode, int resultCode, Intent data)
        {
            _callbackManager?.OnActivityResult(requestCode, resultCode, data);
        }

        public void OnCancel()
        {
            _completionSource?.TrySetResult(false);
        }

        public void OnError(FacebookException error)
        {
            _completionSource?.TrySetResult(false);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            var loginResult = result.JavaCast<LoginResult>();
            if (loginResult?.AccessToken != null)
            {
                _completionSource?.TrySetResult(true);
            }

            // TrySetResult leaves an already set result alone. A login with an access token
            // therefore yields true, and one without yields false.
            _completionSource?.TrySetResult(false);
        }
    }
}
