/*
 * Code-behind for the registration screen, which owns a RegisterViewModel and routes button taps
 * either to navigation or to the view model's Facebook sign-in. Every handler except terms and
 * privacy returns early while the view model is busy, so taps during a running sign-in are
 * ignored.
 */
using System;
using FormsToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
	public partial class RegisterPage : ContentPage
	{
		RegisterViewModel vm;
		RegisterViewModel ViewModel
		{
			// The constructor already assigns vm, so this cast only runs if vm is null.
			get { return vm ?? (vm = BindingContext as RegisterViewModel); }
		}

		public RegisterPage()
		{
			InitializeComponent();

			// disable the default navigation bar for this page
			NavigationPage.SetHasNavigationBar(this, false);

			BindingContext = vm = new RegisterViewModel();
		}

		async void ButtonSignUpEmail_Clicked(object sender, EventArgs e)
		{
			if (vm.IsBusy)
				return;

			await MyNavigation.PushAsync (Navigation, new SignupPage (), false);
		}

		async void ButtonSignUpFacebook_Clicked(object sender, EventArgs e)
		{
			if (vm.IsBusy)
				return;

			var result = await vm.SignInFacebookAsync();

			// The modal closes only when sign-in returned true and the settings show a logged-in
			// user.
			if (result && MySettings.Current.IsLoggedIn) {
				MessagingService.Current.SendMessage("initial_sync");
				await Navigation.PopModalAsync ();
			}
		}

		async void ButtonSignIn_Clicked(object sender, EventArgs e)
		{
			if (vm.IsBusy)
				return;

			await Navigation.PopAsync (false);
		}

		async void ButtonSkip_Clicked(object sender, EventArgs e)
		{
			if (vm.IsBusy)
				return;
			
			// The reminder alert is sent only after the modal has closed.
			await Navigation.PopModalAsync ();

			MessagingService.Current.SendMessage ("message", new MessagingServiceAlert {
				Title = Resx.Resources.AlertSignUpReminderTitle,
				Message = Resx.Resources.AlertSignUpReminderDescription,
				Cancel = Resx.Resources.OkLabel
			});
		}

		async void ButtonTermsPrivacy_Clicked (object sender, EventArgs e)
		{
			await MyHelper.OpenBrowserAsync (MyHelper.BuildWebUrl("privacy"));
		}
	}
}
