/*
 * Android side menu. When an item is picked, it waits 150 ms, builds a fresh page for that index,
 * logs the page view, wraps the page in a new navigation stack as the root's detail and closes the
 * menu. Indexes 0, 2, 3 and 4 map to incidents, map, favourites and settings.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
	public partial class MenuPage : ContentPage
	{
		private RootPageAndroid rootPage;

		public MenuPage(RootPageAndroid root)
		{
			rootPage = root;
			InitializeComponent();

			this.MenuView.NavigationItemSelected += async (object sender, NavigationItemSelectedEventArgs e) =>
			{
				await Task.Delay(150);
				Page newDetail = null;

				switch (e.Index)
				{
					case 0:
						newDetail = new IncidentsPage();
						App.Logger.TrackPage(Pages.Incidents.ToString());
						break;
					case 2:
						newDetail = new MapPage();
						App.Logger.TrackPage(Pages.Map.ToString());
						break;
					case 3:
						newDetail = new FavoritesPage();
						App.Logger.TrackPage(Pages.Favorites.ToString());
						break;
					case 4:
						newDetail = new SettingsPage();
						App.Logger.TrackPage(Pages.Settings.ToString());
						break;
				}

				// A new page is built each time, so nothing is kept from an earlier visit.
				rootPage.Detail = new MyNavigationPage(newDetail);
				rootPage.IsPresented = false;
			};
		}
	}
}
