/*
 * Holds the email and password typed on the sign-in screen and runs three server operations
 * against Api: email sign-in, sign-in with an IFacebook access token, and a password reset
 * request. Each one returns early while IsBusy is set, raises IsBusy for the server call and
 * clears it in finally, and reports problems as "message" alerts through MessagingService.
 * Settings.IsLoggedIn is cleared before each request and set true only after a successful sign-in,
 * which is then followed by SyncAsync.
 */
using System;
using System.Windows.Input;
using FormsToolkit;
using Xamarin.Forms;

namespace PellaRel
{
	public class LoginViewModel : MyViewModel
	{
		string email;
		public string Email
		{
			set
			{
				SetProperty(ref email, value);
			}
			get
			{
				return email;
			}
		}

		string password;
		public string Password
		{
			set
			{
				SetProperty(ref password, value);
			}
			get
			{
				return password;
			}
		}

		ICommand signinCommand;

		/// <summary>
		/// The command is built on first access and cached; the page code calls the async methods
		/// directly instead.
		/// </summary>
		public ICommand SignInCommand =>
			signinCommand ?? (signinCommand = new Command(async () => await SignInAsync()));

		public async System.Threading.Tasks.Task<bool> SignInAsync()
		{
			if (IsBusy)
			{
				return false;
			}

			App.Logger.TrackEvent("login", null, null);

			// Input checks run before IsBusy is raised, so a validation alert leaves the view
			// model free for another attempt.
			if (String.IsNullOrWhiteSpace(email))
			{
				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertSignInInformationTitle,
					Message = Resx.Resources.AlertEmailAddressRequiredDescription,
					Cancel = Resx.Resources.OkLabel
				});

				return false;
			}

			if (String.IsNullOrWhiteSpace(password))
			{
				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertSignInInformationTitle,
					Message = Resx.Resources.AlertPasswordEmptyDescription,
					Cancel = Resx.Resources.OkLabel
				});

				return false;
			}

			try
			{
				IsBusy = true;

				// Cleared first so a failed or throwing login leaves the app signed out.
				Settings.IsLoggedIn = false;

				if (await Api.LoginAsync(email, password))
				{
					Settings.IsLoggedIn = true;

					// A true result is returned only after the sync finishes.
					await SyncAsync();

					return true;
				}

				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertUnableToSignInTitle,
					Message = Resx.Resources.AlertUnableToSignInDescription,
					Cancel = Resx.Resources.OkLabel
				});

				return false;
			}
			catch (NotAuthorizedException ex)
			{
				App.Logger.TrackException(ex);

				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertUnableToSignInTitle,
					Message = Resx.Resources.AlertUnableToSignInDescription,
					Cancel = Resx.Resources.OkLabel
				});

				return false;
			}
			catch (UnprocessableEntityException ex)
			{
				App.Logger.TrackException(ex);

				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertUnableToSignInTitle,
					Message = Resx.Resources.AlertUnableToSignInDescription,
					Cancel = Resx.Resources.OkLabel
				});

				return false;
			}
			catch (Exception ex)
			{
				App.Logger.TrackException(ex);
			}
			finally
			{
				// Runs on every exit from the try, including the return true above, so IsBusy is
				// cleared on every path.
				IsBusy = false;
			}

			return false;
		}

		ICommand signinFacebookCommand;

		public ICommand SignInFacebookCommand =>
			signinFacebookCommand ?? (signinFacebookCommand = new Command(async () => await SignInFacebookAsync()));

		public async System.Threading.Tasks.Task<bool> SignInFacebookAsync()
		{
			// The event is tracked before the busy check, so it is recorded even when the call is
			// ignored.
			App.Logger.TrackEvent("login_facebook", null, null);

			if (IsBusy)
			{
				return false;
			}

			try
			{
				IsBusy = true;

				var fb = Xamarin.Forms.DependencyService.Get<IFacebook>();

				// The IFacebook login is started only when the service is not already logged in.
				if (!fb.IsLoggedIn)
				{
					await fb.Login();
				}

				// If no access token is available after login, the server call is skipped and the
				// method returns false without an alert.
				if (fb.AccessToken != null)
				{
					Settings.IsLoggedIn = false;

					if (await Api.ViaFacebookAsync(fb.AccessToken))
					{
						Settings.IsLoggedIn = true;

						await SyncAsync();

						return true;
					}
				}
			}
			catch (NotAuthorizedException ex)
			{
				App.Logger.TrackException(ex);

				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertUnableToSignInTitle,
					Message = Resx.Resources.AlertUnableToSignInDescription,
					Cancel = Resx.Resources.OkLabel
				});

				return false;
			}
			catch (UnprocessableEntityException ex)
			{
				App.Logger.TrackException(ex);

				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertUnableToSignInTitle,
					Message = Resx.Resources.AlertUnableToSignInDescription,
					Cancel = Resx.Resources.OkLabel
				});

				return false;
			}
			catch (Exception ex)
			{
				App.Logger.TrackException(ex);
			}
			finally
			{
				IsBusy = false;
			}

			return false;
		}
		ICommand resetPasswordCommand;

		public ICommand ResetPasswordCommand =>
			resetPasswordCommand ?? (resetPasswordCommand = new Command(async () => await ResetPasswordAsync()));

		public async System.Threading.Tasks.Task ResetPasswordAsync()
		{
			if (IsBusy)
			{
				return;
			}

			// An empty or whitespace email shows an alert and returns without touching IsBusy or
			// the login state.
			if (String.IsNullOrWhiteSpace(email))
			{
				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertResetPasswordInformationTitle,
					Message = Resx.Resources.AlertEmailAddressRequiredDescription,
					Cancel = Resx.Resources.OkLabel
				});

				return;
			}

			try
			{
				IsBusy = true;

				// A reset request signs the user out locally whatever its outcome.
				Settings.IsLoggedIn = false;

				if (await Api.ResetPasswordAsync(email))
				{
					MessagingService.Current.SendMessage("message", new MessagingServiceAlert
					{
						Title = Resx.Resources.AlertResetPasswordInformationTitle,
						Message = String.Format(Resx.Resources.AlertSendPasswordResetDescription, email),
						Cancel = Resx.Resources.OkLabel
					});

					return;
				}

				// A false result shows the same failure alert as ResetFailedException and
				// UnprocessableEntityException.
				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertUnableToResetPasswordTitle,
					Message = Resx.Resources.AlertUnableToResetPasswordDescription,
					Cancel = Resx.Resources.OkLabel
				});
			}
			catch (ResetFailedException ex)
			{
				App.Logger.TrackException(ex);

				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertUnableToResetPasswordTitle,
					Message = Resx.Resources.AlertUnableToResetPasswordDescription,
					Cancel = Resx.Resources.OkLabel
				});
			}
			catch (UnprocessableEntityException ex)
			{
				App.Logger.TrackException(ex);

				MessagingService.Current.SendMessage("message", new MessagingServiceAlert
				{
					Title = Resx.Resources.AlertUnableToResetPasswordTitle,
					Message = Resx.Resources.AlertUnableToResetPasswordDescription,
					Cancel = Resx.Resources.OkLabel
				});
			}
			catch (Exception ex)
			{
				App.Logger.TrackException(ex);
			}
			finally
			{
				IsBusy = false;
			}

			return;
		}
	}
}
