/*
 * Holds the registration form fields and runs two sign-up paths, email with password and Facebook,
 * for the register page and its commands. Each path sets IsBusy while it runs, so a second call in
 * the meantime returns false, and resets it in a finally block. On success each path marks the
 * user logged in and awaits SyncAsync before returning true. Failures either surface as alert
 * messages through MessagingService or are only logged.
 */
using System.Windows.Input;
using FormsToolkit;
using Xamarin.Forms;

namespace PellaRel
{
	public class RegisterViewModel : MyViewModel
	{
		string username;
		public string Username {
			get { return username; }
			set { SetProperty (ref username, value); }
		}

		string email;
		public string Email {
			get { return email; }
			set { SetProperty (ref email, value); }
		}

		string password;
		public string Password {
			get { return password; }
			set { SetProperty (ref password, value); }
		}

		string passwordConfirmation;
		public string PasswordConfirmation {
			get { return passwordConfirmation; }
			set { SetProperty (ref passwordConfirmation, value); }
		}

		#region Signup

		ICommand signupCommand;
		public ICommand SignUpCommand {
			// Created on first access and then reused; the command discards the bool that
			// SignUpAsync returns.
			get { return signupCommand ?? (signupCommand = new Command (async () => await SignUpAsync ())); }
		}

		public async System.Threading.Tasks.Task<bool> SignUpAsync()
		{
			if (IsBusy) {
				return false;
			}

			App.Logger.TrackEvent ("sign_up");

			// Checks run in the order email, password, confirmation, match; the first failure
			// shows its alert and returns false before IsBusy is set or any request is made.
			if (string.IsNullOrWhiteSpace (email)) {
				MessagingService.Current.SendMessage<MessagingServiceAlert> ("message", new MessagingServiceAlert {
					Title = Resx.Resources.AlertSignUpInformationTitle,
					Message = Resx.Resources.AlertEmailAddressRequiredDescription,
					Cancel = Resx.Resources.OkLabel
				});
				return false;
			}

			if (string.IsNullOrWhiteSpace (password)) {
				MessagingService.Current.SendMessage<MessagingServiceAlert> ("message", new MessagingServiceAlert {
					Title = Resx.Resources.AlertSignUpInformationTitle,
					Message = Resx.Resources.AlertPasswordEmptyDescription,
					Cancel = Resx.Resources.OkLabel
				});
				return false;
			}

			if (string.IsNullOrWhiteSpace (passwordConfirmation)) {
				MessagingService.Current.SendMessage<MessagingServiceAlert> ("message", new MessagingServiceAlert {
					Title = Resx.Resources.AlertSignUpInformationTitle,
					Message = Resx.Resources.AlertPasswordConfirmationEmptyDescription,
					Cancel = Resx.Resources.OkLabel
				});
				return false;
			}

			// This is an ordinal comparison, so "abc" and "abc " count as a mismatch.
			if (password != passwordConfirmation) {
				MessagingService.Current.SendMessage<MessagingServiceAlert> ("message", new MessagingServiceAlert {
					Title = Resx.Resources.AlertSignUpInformationTitle,
					Message = Resx.Resources.AlertPasswordsDoNotMatchDescription,
					Cancel = Resx.Resources.OkLabel
				});
				return false;
			}			

			try {
				IsBusy = true;


				// Cleared before the request so that a rejected or throwing registration leaves
				// the user logged out.
				Settings.IsLoggedIn = false;
				if (await Api.RegisterAsync(email, password)) {
					Settings.IsLoggedIn = true;
					// If SyncAsync throws, the general catch logs it and the method returns false
					// while IsLoggedIn stays true.
					await SyncAsync();

					MessagingService.Current.SendMessage<MessagingServiceAlert> ("message", new MessagingServiceAlert {
						Title = Resx.Resources.AlertVerificationRequiredTitle,
						Message = string.Format (Resx.Resources.AlertConfirmationMailSentDescription, email),
						Cancel = Resx.Resources.OkLabel
					});
					return true;
				}
				else {
					MessagingService.Current.SendMessage<MessagingServiceAlert> ("message", new MessagingServiceAlert {
						Title = Resx.Resources.AlertUnableToSignUpTitle,
						Message = Resx.Resources.AlertUnableToSignUpDescription,
						Cancel = Resx.Resources.OkLabel
					});
				}
			}
			catch (UnprocessableEntityException e) {
				App.Logger.TrackException (e);
				MessagingService.Current.SendMessage<MessagingServiceAlert> ("message", new MessagingServiceAlert {
					Title = Resx.Resources.AlertUnableToSignUpTitle,
					Message = Resx.Resources.AlertUnableToSignUpDescription,
					Cancel = Resx.Resources.OkLabel
				});
			}
			catch (System.Exception e)
			{
				// Other exceptions are logged without any alert to the user.
				App.Logger.TrackException (e);
			}
			finally {
				IsBusy = false;
			}

			return false;
		}
		#endregion

		#region Facebook
		ICommand signinFacebookCommand;
		public ICommand SignInFacebookCommand {
			get { return signinFacebookCommand ?? (signinFacebookCommand = new Command (async () => await SignInFacebookAsync ())); }
		}
		public async System.Threading.Tasks.Task<bool> SignInFacebookAsync()
		{
			// The event is tracked before the busy check, so it is logged even for calls that
			// return at once.
			App.Logger.TrackEvent ("signup_facebook");

			if (IsBusy) {
				return false;
			}

			try {
				IsBusy = true;

				var fb = DependencyService.Get<IFacebook> ();
				// A login is attempted only when no Facebook session exists; an existing session's
				// token is reused.
				if (fb.IsLoggedIn == false) {
					await fb.Login ();
				}

				// A null token after the login step falls through to return false without any
				// alert.
				if (fb.AccessToken != null) {
					Settings.IsLoggedIn = false;
					// The token is exchanged with the API; a false result also ends in a silent
					// false.
					if (await Api.ViaFacebookAsync (fb.AccessToken)) {
						Settings.IsLoggedIn = true;
						await SyncAsync ();
						return true;
					}
				}
			}
			catch (NotAuthorizedException e)
			{
				App.Logger.TrackException (e);
				MessagingService.Current.SendMessage<MessagingServiceAlert> ("message", new MessagingServiceAlert {
					Title = Resx.Resources.AlertUnableToSignInTitle,
					Message = Resx.Resources.AlertUnableToSignInDescription,
					Cancel = Resx.Resources.OkLabel
				});
			}
			catch (UnprocessableEntityException e) {
				App.Logger.TrackException (e);
				MessagingService.Current.SendMessage<MessagingServiceAlert> ("message", new MessagingServiceAlert {
					Title = Resx.Resources.AlertUnableToSignInTitle,
					Message = Resx.Resources.AlertUnableToSignInDescription,
					Cancel = Resx.Resources.OkLabel
				});
			}
			catch (System.Exception e) {
				App.Logger.TrackException (e);
			}
			finally {
				IsBusy = false;
			}

			return false;
		}
		#endregion
	}
}
