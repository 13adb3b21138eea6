/*
 * Navigation wrapper that copies its root page's title and icon, so the tab or menu shows them,
 * and sets fixed bar colours.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class MyNavigationPage : NavigationPage
	{
		public MyNavigationPage(Page root) : base(root)
		{
			Title = root.Title;
			Icon = root.Icon;
			BarBackgroundColor = Color.FromHex("#232F35");
			BarTextColor = Color.White;
		}
	}
}
