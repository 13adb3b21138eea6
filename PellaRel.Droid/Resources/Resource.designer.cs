// The resource ids that the Android build (aapt) generates from the files in Resources.
namespace PellaRel.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int icon = 2130837504;
			public const int notify = 2130837505;
			public const int notify_silhouette = 2130837506;
		}

		public partial class Id
		{
			public const int menu_alerts = 2131099648;
			public const int menu_contact = 2131099649;
			public const int menu_news = 2131099650;
			public const int menu_qa = 2131099651;
			public const int userName = 2131099652;
		}

		public partial class Layout
		{
			public const int NavHeader = 2130903040;
			public const int NavTemplate = 2130903041;
			public const int Tabbar = 2130903042;
			public const int Toolbar = 2130903043;
		}

		public partial class Menu
		{
			public const int NavMenu = 2131165184;
		}

		public partial class String
		{
			public const int menu_alerts = 2130968576;
			public const int menu_contact = 2130968577;
			public const int menu_news = 2130968578;
			public const int menu_qa = 2130968579;
		}

		public partial class Style
		{
			public const int MyTheme = 2131034112;
		}
	}
}
