using System;
using FormsToolkit;
using Xamarin.Forms.Maps;
using PellaRel.Resx;
using Xamarin.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace PellaRel
{
	/// <summary>
	/// The page to show the details of a specific incident.
	/// </summary>
	public partial class IncidentPage : ContentPage
	{
		// the view model for the page
		IncidentViewModel vm;
		IncidentViewModel ViewModel => vm ?? (vm = BindingContext as IncidentViewModel);

		public IncidentPage(Incident incident)
		{
			InitializeComponent();

			BindingContext = vm = new IncidentViewModel(incident);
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

		async void ImageCloseNoInternet_Tapped(object sender, EventArgs e)
		{
			await GridNoInternetConnection.FadeTo(0, 400).ContinueWith(arg =>
			{
				Device.BeginInvokeOnMainThread(() => GridNoInternetConnection.IsVisible = false);
			});
		}

		async void UpdatePage()
		{
			var hasPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
			if (hasPermission == PermissionStatus.Granted)
			{
				MapIncident.IsShowingUser = true;
			}

			var incident = vm.Incident;

			var pos = new Position(incident.Latitude, incident.Longitude);

			MapIncident.Pins.Clear();
			MapIncident.Pins.Add(new Pin
			{
				Type = PinType.Place,
				Label = string.Format(Resx.Resources.AwayLabel, MyHelper.CurrentPosition.MetersAway(incident.Position)),
				Position = pos
			});

			MapIncident.MoveToRegion(MapSpan.FromCenterAndRadius(pos, Distance.FromKilometers(10)));
		}
	}
}
