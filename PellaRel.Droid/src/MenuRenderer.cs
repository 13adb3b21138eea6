/*
 * Renders MenuView as an Android NavigationView inflated from the NavTemplate layout. The header's
 * user-name label shows the signed-in email or a sign-in prompt, and it refreshes whenever the
 * login state or profile setting changes. Tapping the label while signed out sends a
 * "navigate_login" message. Each menu selection is checked in the view and turned into a page
 * index, which is passed to the element's OnNavigationItemSelected.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(PellaRel.MenuView), typeof(PellaRel.Droid.MenuRenderer))]
namespace PellaRel.Droid
{
    using Android.Content;
    using Android.OS;
    using Android.Runtime;
    using Android.Support.Design.Widget;
    using Android.Views;
    using Android.Widget;
    using FormsToolkit;
    using PellaRel;
    using PellaRel.Resx;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    public class MenuRenderer : ViewRenderer<MenuView, NavigationView>
    {
        NavigationView navView;
        TextView userName;

        public MenuRenderer(Context context) : base(context)
        {
            // The handler runs for every settings change but refreshes the label only for
            // IsLoggedIn and UserProfile.
            MySettings.Current.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(MySettings.IsLoggedIn) || e.PropertyName == nameof(MySettings.UserProfile))
                {
                    this.SetUsernameText();
                }
            };
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MenuView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                var view = Android.Views.View.Inflate(Context, Resource.Layout.NavTemplate, null);
                // Inflate returns a plain Android view; JavaCast gives the NavigationView wrapper
                // needed for its selection event and header.
                this.navView = view.JavaCast<NavigationView>();
                this.navView.NavigationItemSelected += NavigationItemSelected;

                SetNativeControl(this.navView);

                // The user-name label lives in the template's first header view.
                var navHeader = this.navView.GetHeaderView(0);
                this.userName = navHeader.FindViewById<TextView>(Resource.Id.userName);
                this.SetUsernameText();

                userName.Click += (sender, e2) =>
                {
                    if (!MySettings.Current.IsLoggedIn)
                    {
                        MessagingService.Current.SendMessage("navigate_login");
                    }
                };

            // Marks the Q&A item as checked when the menu is first built.
            navView.SetCheckedItem(Resource.Id.menu_qa);
            }
        }

        private void SetUsernameText()
        {
            // When signed in, the label shows UserProfile's Email; otherwise it shows the
            // localised sign-in label.
            userName.Text = MySettings.Current.IsLoggedIn ? MySettings.Current.UserProfile.Email : PellaRel.Resx.Resources.SignInLabel;
        }

        private void NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            var itemId = e.MenuItem.ItemId;
            this.navView.SetCheckedItem(itemId);

            // Items not listed keep index 0. For example, tapping menu_news checks it and sends
            // Index 3, and no item maps to index 1.
            var index = 0;
            switch (itemId)
            {
                case Resource.Id.menu_qa: index = 0; break;
                case Resource.Id.menu_alerts: index = 2; break;
                case Resource.Id.menu_news: index = 3; break;
                case Resource.Id.menu_contact: index = 4; break;
            }

            Element.OnNavigationItemSelected(new NavigationItemSelectedEventArgs { Index = index });
        }
    }
}
