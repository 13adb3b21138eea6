/*
 * Android root with a side menu as master; it opens on the incidents list and hands itself to
 * MenuPage, which replaces Detail.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class RootPageAndroid : MasterDetailPage
	{
		public RootPageAndroid()
		{
			Master = new MenuPage(this);
			Detail = new MyNavigationPage(new IncidentsPage());
		}

	}
}
