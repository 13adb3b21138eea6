/*
 * Code-behind for the sign-in screen: it creates its own LoginViewModel, forwards button taps to
 * it unless it is busy, and after a successful sign-in sends "initial_sync" and closes the modal.
 * Focusing an entry enlarges the logo icon and hides the logo text and info block after a 200 ms
 * delay, and unfocusing reverses this. Each focus handler cancels the other direction's pending
 * delay so quick focus changes do not fight.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FormsToolkit;
using Xamarin.Forms;

namespace PellaRel
{
	public partial class LoginPage : ContentPage
	{
		LoginViewModel vm;

		LoginViewModel ViewModel => vm ?? (vm = BindingContext as LoginViewModel);


		CancellationTokenSource _ucts, _fcts;

		public LoginPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			BindingContext = vm = new LoginViewModel();

			EntryEmail.Focused += Entry_Focused;
			EntryPassword.Focused += Entry_Focused;
			EntryEmail.Unfocused += Entry_Unfocused;
			EntryPassword.Unfocused += Entry_Unfocused;
		}

		async void ButtonSignIn_Clicked(object sender, EventArgs e)
		{
			if (vm.IsBusy)
			{
				return;
			}

			var signedIn = await vm.SignInAsync();

			// The returned flag and the stored login state must both be true before the sync
			// message is sent and the modal is dismissed.
			if (signedIn && MySettings.Current.IsLoggedIn)
			{
				MessagingService.Current.SendMessage("initial_sync");
				await Navigation.PopModalAsync(true);
			}
		}

		async void ButtonSignUp_Clicked(object sender, EventArgs e)
		{
			if (vm.IsBusy)
			{
				return;
			}

			await MyNavigation.PushAsync(Navigation, new RegisterPage(), false);
		}

		async void ButtonForgot_Clicked(object sender, EventArgs e)
		{
			if (vm.IsBusy)
			{
				return;
			}

			await vm.ResetPasswordAsync();
		}

		async void ButtonSkip_Clicked(object sender, EventArgs e)
		{
			if (vm.IsBusy)
			{
				return;
			}

			await Navigation.PopModalAsync();
		}

		async void ButtonSignInFacebook_Clicked(object sender, EventArgs e)
		{
			// There is no IsBusy check here; SignInFacebookAsync itself returns false when the
			// view model is busy.
			var signedIn = await vm.SignInFacebookAsync();

			if (signedIn && MySettings.Current.IsLoggedIn)
			{
				MessagingService.Current.SendMessage("initial_sync");
				await Navigation.PopModalAsync(true);
			}
		}

		async Task FocusAnimation()
		{
			_fcts = new CancellationTokenSource();

			try
			{
				await Task.Delay(200, _fcts.Token);  // wait for a moment
			}
			catch (OperationCanceledException) { }

			finally
			{
				// Runs only if no Unfocused event cancelled this token during the 200 ms wait.
				if (!_fcts.IsCancellationRequested)
				{
					await Task.WhenAll(
						ImageLogoIcon.ScaleTo(1.4, 100),
						ImageLogoTypo.FadeTo(0, 100),
						StackLayoutInfo.FadeTo(0, 100)
					);

					BatchBegin();
					ImageLogoTypo.IsVisible = false;
					StackLayoutInfo.IsVisible = false;
					BatchCommit();
				}
			}
		}

		async Task UnfocusAnimation()
		{
			_ucts = new CancellationTokenSource();

			try
			{
				await Task.Delay(200, _ucts.Token);  // wait for a moment
			}
			catch (OperationCanceledException) { }

			finally
			{
				// A cancelled delay is swallowed above, so this check is what skips the restore;
				// if Focused fires within 200 ms of Unfocused, as when moving from email to
				// password, it cancels this token and the logo stays enlarged.
				if (!_ucts.IsCancellationRequested)
				{
					await ImageLogoIcon.ScaleTo(1, 200);
					BatchBegin();
					ImageLogoTypo.IsVisible = true;
					StackLayoutInfo.IsVisible = true;
					BatchCommit();
					await Task.WhenAll(
						ImageLogoTypo.FadeTo(1, 200),
						StackLayoutInfo.FadeTo(1, 100)
					);
				}
			}
		}

		async void Entry_Focused(object sender, FocusEventArgs e)
		{
			if (_ucts != null)
			{
				if (_ucts.Token.CanBeCanceled)
				{
					_ucts.Cancel();
				}
			}

			await FocusAnimation();
		}

		async void Entry_Unfocused(object sender, FocusEventArgs e)
		{
			if (_fcts != null)
			{
				if (_fcts.Token.CanBeCanceled)
				{
					_fcts.Cancel();
				}
			}

			await UnfocusAnimation();
		}

		void EntryEmail_Completed(object sender, EventArgs e)
		{
			EntryPassword.Focus();
		}

		void EntryPassword_Completed(object sender, EventArgs e)
		{
			ButtonSignIn.Focus();
			// Pressing return in the password field submits the form by calling the sign-in
			// handler directly.
			ButtonSignIn_Clicked(sender, e);
		}
	}
}
