/*
 * Code-behind for the settings screen: sign-in and sign-out, the ad-free purchase and restore, web
 * page links, feedback e-mail and the anonymous data page. Each time the page appears it loads the
 * single in-app product; on success it binds the product to the purchase cell and hooks the
 * purchase and restore taps, and leaving the page unhooks them. Every account action first returns
 * if the view model is busy, and sends a signed-out user to the modal login page instead.
 */
using System;
using FormsToolkit;
using Plugin.InAppBilling.Abstractions;
using Plugin.Media;
using Plugin.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Version.Plugin;
using Plugin.DeviceInfo;

namespace PellaRel
{
	public partial class SettingsPage : ContentPage
	{
		private SettingsViewModel vm;
		private SettingsViewModel ViewModel => vm ?? (vm = BindingContext as SettingsViewModel);

		public SettingsPage()
		{
			InitializeComponent();
			NavigationPage.SetBackButtonTitle(this, "");

			BindingContext = vm = new SettingsViewModel();

			// The same toolbar item signs in when signed out and signs out when signed in.
			ToolbarItemLogin.Command = new Command(async () =>
			{
				if (vm.IsBusy)
					return;

				if (!MySettings.Current.IsLoggedIn)
				{
					await MyNavigation.PushModalAsync(Navigation, new MyNavigationPage(new LoginPage()));
				}
				else
				{
					vm.Logout();
				}
			});
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			await vm.LoadProductsAsync(new[] { "com.pellarel.iap.adfree" })
					.ContinueWith((result) =>
					{
						// The continuation runs outside the UI thread, so the cell updates are
						// posted to the main thread.
						Device.BeginInvokeOnMainThread(() =>
						{
							if (result.Result)
							{
								// Only one product ID is requested, so the first entry is taken as
								// the ad-free product.
								var product = vm.Products[0];
								// The product becomes the cell's binding context so the tap
								// handler can read it back from the sender.
								TextCellPro.BindingContext = product;
								TextCellPro.Text = product.Name;
								TextCellPro.Detail = product.LocalizedPrice;
								// Handlers added here are removed in OnDisappearing, so each visit
								// has exactly one of each; without the removal, every return to
								// the page would add another, and one tap would start several
								// purchases.
								TextCellPro.Tapped += TextCellPro_Tapped;

								TextCellRestore.TextColor = Color.FromHex("#D85E5E");
								TextCellRestore.Tapped += TextCellRestore_Tapped;
							}
							else
							{
								// If loading fails, no tap handlers are added and the cell shows a
								// connection hint instead.
								TextCellPro.Text = Resx.Resources.SettingsCouldNotConnectToAppStoreLabel;
								TextCellPro.Detail = Resx.Resources.SettingsCheckInternetConnectionLabel;
							}
						});
					});
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Removing a handler that was never added does nothing, so this also works after a
			// failed load.
			TextCellPro.Tapped -= TextCellPro_Tapped;
			TextCellRestore.Tapped -= TextCellRestore_Tapped;
		}

		async void TextCellRestore_Tapped(object sender, EventArgs e)
		{
			if (vm.IsBusy)
				return;

			if (!MySettings.Current.IsLoggedIn)
			{
				await MyNavigation.PushModalAsync(Navigation, new MyNavigationPage(new LoginPage()));
				return;
			}

			await vm.RestoreProductsAsync();
		}

		async void TextCellPro_Tapped(object sender, EventArgs e)
		{
			if (vm.IsBusy)
				return;

			if (!MySettings.Current.IsLoggedIn)
			{
				await MyNavigation.PushModalAsync(Navigation, new MyNavigationPage(new LoginPage()));
				return;
			}

			// The product comes from the binding context set in OnAppearing; a cell without one
			// does nothing.
			var product = (sender as TextCell).BindingContext as InAppBillingProduct;

			if (product == null) return;

			await vm.PurchaseProductAsync(product);
		}

		async void UserCellSignedAs_Tapped(object sender, EventArgs e)
		{
			if (vm.IsBusy)
				return;

			if (!MySettings.Current.IsLoggedIn)
			{
				await MyNavigation.PushModalAsync(Navigation, new MyNavigationPage(new LoginPage()));
				return;
			}

			// Signed-in users go to the profile editor; the push goes through MyNavigation, so
			// repeated taps open it once.
			await MyNavigation.PushAsync(Navigation, new ProfileUpdatePage());
		}

		void TextCellWalkthrough_Tapped(object sender, EventArgs e)
		{
			// Navigation to the walkthrough is left to whatever subscribes to this message.
			MessagingService.Current.SendMessage("navigate_walkthrough");
		}

		async void TextCellTemperatures_Tapped(object sender, EventArgs e)
		{
			// Each web link passes a page key to MyHelper.BuildWebUrl and opens the result in the
			// browser.
			var url = MyHelper.BuildWebUrl("temperatures");
			await MyHelper.OpenBrowserAsync(url);
		}

		async void TextCellForecast_Tapped(object sender, EventArgs e)
		{
			var url = MyHelper.BuildWebUrl("forecast");
			await MyHelper.OpenBrowserAsync(url);
		}

		async void TextCellHelpCenter_Tapped(object sender, EventArgs e)
		{
			var url = MyHelper.BuildWebUrl("help");
			await MyHelper.OpenBrowserAsync(url);
		}

		void TextCellSendFeedback_Tapped(object sender, EventArgs e)
		{
			var emailMessenger = CrossMessaging.Current.EmailMessenger;
			// Nothing happens when the device cannot send e-mail.
			if (emailMessenger.CanSendEmail)
			{
				// The localized body template is filled with the app version, device model,
				// platform and OS version, in that order.
				emailMessenger.SendEmail("feedback@traffic-app.example",
										 Resx.Resources.EmailFeedbackSubject,
										 string.Format(Resx.Resources.EmailFeedbackMessage,
														CrossVersion.Current.Version,
														CrossDeviceInfo.Current.Model,
														CrossDeviceInfo.Current.Platform,
														CrossDeviceInfo.Current.Version));
			}
		}

		async void TextCellPrivacy_Tapped(object sender, EventArgs e)
		{
			var url = MyHelper.BuildWebUrl("privacy");
			await MyHelper.OpenBrowserAsync(url);
		}

		async void TextCellTerms_Tapped(object sender, EventArgs e)
		{
			var url = MyHelper.BuildWebUrl("terms");
			await MyHelper.OpenBrowserAsync(url);
		}

		async void TextCellOpenSource_Tapped(object sender, EventArgs e)
		{
			var url = MyHelper.BuildWebUrl("opensource");
			await MyHelper.OpenBrowserAsync(url);
		}

		async void TextCellAnonymousData_Tapped(object sender, EventArgs e)
		{
			await MyNavigation.PushAsync(Navigation, new AnonymousDataPage());
		}

		async void ImageCloseNoInternet_Tapped(object sender, EventArgs e)
		{
			await GridNoInternetConnection.FadeTo(0, 400).ContinueWith((arg) =>
			{
				Device.BeginInvokeOnMainThread(() => GridNoInternetConnection.IsVisible = false);
			});
		}
	}
}
