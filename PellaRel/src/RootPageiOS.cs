/*
 * Tabbed root for iOS with incidents, map, favourites and settings, each in its own navigation
 * stack. Switching tabs logs a page view. The switch indexes follow the order in which the tabs
 * are added, so reordering Children means updating the switch.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class RootPageiOS : TabbedPage
	{
		public RootPageiOS()
		{
			Children.Add(new MyNavigationPage(new IncidentsPage()));
			Children.Add(new MyNavigationPage(new MapPage()));
			Children.Add(new MyNavigationPage(new FavoritesPage()));
			Children.Add(new MyNavigationPage(new SettingsPage()));
		}

		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();

			switch (Children.IndexOf(CurrentPage))
			{
				case 0:
					App.Logger.TrackPage(Pages.Incidents.ToString());
					break;
				case 1:
					App.Logger.TrackPage(Pages.Map.ToString());
					break;
				case 2:
					App.Logger.TrackPage(Pages.Favorites.ToString());
					break;
				case 3:
					App.Logger.TrackPage(Pages.Settings.ToString());
					break;
				default:
					break;
			}
		}
	}
}
