using System;
using System.Threading.Tasks;
using System.Threading;
using Xamarin.Forms;
using FormsToolkit;

namespace PellaRel
{
	public partial class SignupPage : ContentPage
	{
		RegisterViewModel vm;
		CancellationTokenSource _ucts, _fcts;

		RegisterViewModel ViewModel
		{
			get { return (vm ?? (vm = BindingContext as RegisterViewModel)); }
		}

		public SignupPage()
		{
			InitializeComponent();

			// Avoid showing the back button if navigated here.
			NavigationPage.SetHasNavigationBar(this, false);

			// Initialize view model.
			BindingContext = vm = new RegisterViewModel();

			EntryEmail.Focused += Entry_Focused;
			EntryPassword.Focused += Entry_Focused;
			EntryPasswordConfirmation.Focused += Entry_Focused;

			EntryEmail.Unfocused += Entry_Unfocused;
			EntryPassword.Unfocused += Entry_Unfocused;
			EntryPasswordConfirmation.Unfocused += Entry_Unfocused;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		/// <summary>
		/// Sign up the user
		/// </summary>
		async void ButtonSignUp_Clicked(object sender, EventArgs e)
		{
			// Avoid sending if we are already busy.
			if (vm.IsBusy)
			{
				return;
			}


			if (await vm.SignUpAsync())
			{
				MessagingService.Current.SendMessage("initial_sync");
				await Navigation.PopModalAsync(true);
			}
		}

		async void ButtonSignIn_Clicked(object sender, EventArgs e)
		{
			if (vm.IsBusy)
			{
				return;
			}

			await Navigation.PopAsync(false);
		}

		async void ButtonSkip_Clicked(object sender, EventArgs e)
		{
			if (vm.IsBusy)
			{
				return;
			}

			await Navigation.PopModalAsync();
		}

		async Task FocusAnimation()
		{
			// Prepare cancellation
			_fcts = new CancellationTokenSource();

			// Delay animation for 0.2 seconds
			try
			{
				await Task.Delay(200, _fcts.Token);
			}
			catch (OperationCanceledException)
			{
			}
			finally
			{
				// If it has not been canceled start the animation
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
			// Prepare cancellation
			_ucts = new CancellationTokenSource();

			try
			{
				// Delay animation for 0.2 seconds
				await Task.Delay(200, _ucts.Token);
			}
			catch (OperationCanceledException)
			{
			}
			finally
			{
				// If it has not been canceled start an animation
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
			// Request cancellation if focusing out has not finished yet.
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
			// Request cancellation if focusing in has not finished yet.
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
			EntryPasswordConfirmation.Focus();
		}

		void EntryPasswordConfirmation_Completed(object sender, EventArgs e)
		{
			ButtonSignUp.Focus();
			ButtonSignUp_Clicked(sender, e);
		}

		async void ButtonTermsPrivacy_Clicked(object sender, EventArgs e)
		{
			await MyHelper.OpenBrowserAsync(MyHelper.BuildWebUrl("privacy"));
		}
	}
}
