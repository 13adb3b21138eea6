using System;
using Xamarin.Forms;

namespace PellaRel
{
	/// <summary>
	/// The page to show all incidents.
	/// </summary>
	public partial class IncidentsPage : ContentPage
	{
		/// <summary>
		/// The view model for the page.
		/// </summary>
		IncidentsViewModel vm;
		IncidentsViewModel ViewModel => vm ?? (vm = BindingContext as IncidentsViewModel);

		public IncidentsPage()
		{
			InitializeComponent();

			BindingContext = vm = new IncidentsViewModel();

			ToolbarItemFilter.Command = new Command(async () =>
			{
				if (vm.IsBusy)
				{
					return;
				}

				App.Logger.TrackPage(Pages.Filter.ToString(), null);

				await MyNavigation.PushAsync(Navigation, new FilterPage(), true);
			});
		}

		/// <summary>
		/// User tapped incident, so navigate to incident details page.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		async void ListViewIncidentsItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var selectedItem = ListViewIncidents.SelectedItem as Incident;

			if (selectedItem == null)
			{
				return;
			}

			App.Logger.TrackPage(Pages.Incident.ToString(), selectedItem.Id);

			await MyNavigation.PushAsync(Navigation, new IncidentPage(selectedItem), true);

			ListViewIncidents.SelectedItem = null;
		}

		/// <summary>
		/// Refresh the page when appearing.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			UpdatePage();
		}

		/// <summary>
		/// Cleanup when disappearing.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		/// <summary>
		/// Refresh the content when user selected current page in the tabs.
		/// </summary>
		public void OnResume()
		{
			UpdatePage();
		}

		/// <summary>
		/// Update the page content.
		/// </summary>
		void UpdatePage()
		{
			ViewModel.LoadCommand.Execute(null);
		}

		async void ImageCloseNoInternet_Tapped(object sender, EventArgs e)
		{
			await GridNoInternetConnection.FadeTo(0, 400).ContinueWith(arg =>
			{
				Device.BeginInvokeOnMainThread(() => GridNoInternetConnection.IsVisible = false);
			});
		}

		async void ImageClosePrivacyHint_Tapped(object sender, EventArgs e)
		{
			await GridPrivacyHint.FadeTo(0, 400).ContinueWith(arg =>
			{
				MySettings.Current.SeenPrivacyHint = true;
				Device.BeginInvokeOnMainThread(() => GridPrivacyHint.IsVisible = false);
			});
		}

		async void LabelPrivacyHint_Tapped(object sender, EventArgs e)
		{
			await GridPrivacyHint.FadeTo(0, 400);

			await MyHelper.OpenBrowserAsync(MyHelper.BuildWebUrl("terms")).ContinueWith(arg =>
			{
				MySettings.Current.SeenPrivacyHint = true;

				Device.BeginInvokeOnMainThread(() => GridPrivacyHint.FadeTo(1, 250));
			});
		}

		async void ImageCloseAskForFavorite_Tapped(object sender, EventArgs e)
		{
			await GridAskForFavorite.FadeTo(0, 400);

			await vm.AskedForFavorite().ContinueWith(arg =>
			{
				Device.BeginInvokeOnMainThread(() => GridAskForFavorite.FadeTo(1, 250));
			});
		}

		async void LabelStoreAsFavorite_Tapped(object sender, EventArgs e)
		{
			await GridAskForFavorite.FadeTo(0, 400);

			await vm.AskedForFavorite(true).ContinueWith(arg =>
			{
				Device.BeginInvokeOnMainThread(() => GridAskForFavorite.FadeTo(1, 250));
			});
		}
	}
}
