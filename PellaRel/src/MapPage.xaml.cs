/*
 * Shows incidents as pins on a map: whenever the page appears or resume is signalled, it loads
 * incidents through IncidentsViewModel, rebuilds the pins from IncidentsFiltered on the main
 * thread, and centres the map on the current position. Tapping a pin opens that incident's page.
 */
using System;
using FormsToolkit;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace PellaRel
{
	public partial class MapPage : ContentPage
	{
		IncidentsViewModel vm;

		IncidentsViewModel ViewModel => vm ?? (vm = BindingContext as IncidentsViewModel);

		public MapPage()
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

		protected override void OnAppearing()
		{
			base.OnAppearing();

			UpdatePage();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		public void OnResume()
		{
			UpdatePage();
		}

		async void ImageCloseNoInternet_Tapped(object sender, EventArgs e)
		{
			await GridNoInternetConnection.FadeTo(0, 400)
				.ContinueWith(arg =>
				{
					// The continuation may run off the UI thread, so the visibility change is
					// posted to the main thread.
					Device.BeginInvokeOnMainThread(() => GridNoInternetConnection.IsVisible = false);
				});
		}

		async void UpdatePage()
		{
			// Only checks the permission status without requesting it, so the user dot appears
			// only when location access is already granted.
			if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location) == PermissionStatus.Granted)
			{
				MapIncidents.IsShowingUser = true;
			}

			ViewModel.LoadIncidentsAsync(false).ContinueWith(result =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					// Clearing first keeps repeated updates from stacking duplicate pins.
					MapIncidents.Pins.Clear();

					foreach (var incident in vm.IncidentsFiltered)
					{
						var pin = new Pin
						{
							BindingContext = incident,
							Type = PinType.Place,
							Label = string.Format(Resx.Resources.AwayLabel, MyHelper.CurrentPosition.MetersAway(incident.Position)),
							Position = new Position(incident.Latitude, incident.Longitude)
						};

						pin.Clicked += async (sender, e) =>
						{
							App.Logger.TrackPage(Pages.Incident.ToString(), incident.Id);
							await MyNavigation.PushAsync(Navigation, new IncidentPage(incident), true);
						};

						MapIncidents.Pins.Add(pin);
					}

					// The visible region is a 20 km radius around the current position.
					MapIncidents.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(MyHelper.CurrentPosition.Latitude, MyHelper.CurrentPosition.Longitude), Distance.FromKilometers(20)));
				});
			});
		}
	}
}
