/*
 * Exposes a menu selection event; OnNavigationItemSelected raises it, copying the handler first so
 * the null check and the call see the same delegate.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class MenuView : ContentView
	{
		public void OnNavigationItemSelected(NavigationItemSelectedEventArgs e)
		{
			var handler = NavigationItemSelected;
			if (handler != null) handler(this, e);
		}

		public event NavigationItemSelectedEventHandler NavigationItemSelected;
	}
}
