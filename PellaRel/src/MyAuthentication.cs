/*
 * Keeps the authentication token in MySettings and handles ending a session. When a login expires,
 * it logs out locally and asks the user whether to log in again. A full logout can also unregister
 * push notifications.
 */
using System;
using FormsToolkit;
using Xamarin.Forms;

namespace PellaRel
{
	public class MyAuthentication : IAuthentication
	{
		public string Token {
			get {
				return MySettings.Current.AuthenticationToken;
			}
			set {
				MySettings.Current.AuthenticationToken = value;
			}
		}

		public void LoginExpired ()
		{
			// Passing false skips push unregistration, so only the local login state is cleared
			// here.
			Logout (false);

			MessagingService.Current.SendMessage<MessagingServiceQuestion> ("question", new MessagingServiceQuestion {
				Title = Resx.Resources.AlertLoginRequiredTitle,
				Question = Resx.Resources.AlertLoginRequiredDescription,
				Negative = Resx.Resources.AlertLoginRequiredLaterLabel,
				Positive = Resx.Resources.AlertLoginRequiredLoginAgainLabel,
				OnCompleted = (result) => {
					// Only a positive answer navigates; declining leaves the user logged out.
					if (result) {
						MessagingService.Current.SendMessage ("navigate_login");
					}
				}
			});
		}

		public async void Logout(bool callHome = false)
		{
			App.Logger.TrackEvent ("logout");

			if (callHome) {
				var push = DependencyService.Get<IPushNotifications>();
				if (push.IsRegistered) {
					await push.UnregisterDevice();
					push.Unregister();
				}
			}

			MySettings.Current.IsLoggedIn = false;
			MySettings.Current.ServeAds = true;
			Token = null;
		}
	}
}
