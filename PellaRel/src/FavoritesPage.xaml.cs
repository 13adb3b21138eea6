/*
 * Code-behind for the favourites list. It reloads the view model's filters on appearing, on resume
 * and whenever a ReloadFavorites message arrives. Picking a favourite makes it the current filter
 * before the incidents list opens.
 */
using System;
using FormsToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
	public partial class FavoritesPage : ContentPage
	{
		private FavoritesViewModel vm;
		private FavoritesViewModel ViewModel => vm ?? (vm = BindingContext as FavoritesViewModel);

		public FavoritesPage()
		{
			InitializeComponent();

			BindingContext = vm = new FavoritesViewModel();
			MessagingService.Current.Subscribe(Messages.ReloadFavorites, async (obj) =>
			{
				UpdatePage();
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

		void ListViewFavoritesItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var selected = ListViewFavorites.SelectedItem as Filter;

			if (selected == null)
				return;

			// Stores the filter's name in the shared settings, then opens a new incidents page.
			MySettings.Current.CurrentFilter = selected.Name;

			Navigation.PushAsync(new IncidentsPage());

			// Clearing the selection lets the same row be tapped again; this raises the handler
			// once more with no selection, which the null check above ignores.
			ListViewFavorites.SelectedItem = null;
		}


		void UpdatePage()
		{
			ViewModel.LoadCommand.Execute(null);
		}

		async void ImageCloseNoInternet_Tapped(object sender, EventArgs e)
		{
			// After the 400 ms fade ends, the banner is also hidden so it no longer takes space.
			await GridNoInternetConnection.FadeTo(0, 400).ContinueWith((arg) =>
			{
				Device.BeginInvokeOnMainThread(() => GridNoInternetConnection.IsVisible = false);
			});
		}

		async void ButtonLogin_Clicked(object sender, EventArgs e)
		{
			await MyNavigation.PushModalAsync(Navigation, new MyNavigationPage(new LoginPage()));
		}
	}
}
