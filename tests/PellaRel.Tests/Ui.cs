using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using FormsToolkit;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace PellaRel.Tests
{
	/// <summary>
	/// What a user does on the phone: look at the screen, tap, type and answer dialogs; and what a
	/// test asks the web API stand-in directly.
	/// </summary>
	public partial class PhoneFixture
	{
		public T OnMain<T>(Func<T> read)
		{
			T result = default(T);
			Phone.Loop.Run(() => result = read());
			return result;
		}

		public void OnMain(Action action) => Phone.Loop.Run(action);

		/// <summary>
		/// Waits until the probe, run on the main thread, gives a value (not null, not false).
		/// </summary>
		public T WaitFor<T>(Func<T> probe, string what, int seconds = 10)
		{
			var until = DateTime.UtcNow.AddSeconds(seconds);
			while (true)
			{
				var value = OnMain(probe);
				if (value != null && !Equals(value, false))
					return value;
				Assert.True(DateTime.UtcNow < until, "Waited in vain for " + what);
				Thread.Sleep(50);
			}
		}

		/// <summary>
		/// The page the user sees: the top modal page, or the menu's detail page.
		/// </summary>
		public Page Top()
		{
			var main = Application.Current.MainPage;
			var page = main.Navigation.ModalStack.LastOrDefault() ?? ((FlyoutPage)main).Detail;
			return page is NavigationPage navigation ? navigation.CurrentPage : page;
		}

		public T WaitForPage<T>(int seconds = 10) where T : Page => WaitFor(() => Top() as T, typeof(T).Name, seconds);

		public static IEnumerable<Element> Descendants(Element element)
		{
			IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
			if (element is TableView table)
				children = table.Root.SelectMany(section => section);
			foreach (var child in children)
			{
				yield return child;
				foreach (var grandchild in Descendants(child))
					yield return grandchild;
			}
		}

		public T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
			OnMain(() => Descendants(root).OfType<T>().First(e => match == null || match(e)));

		public void Tap(Button button) => OnMain(button.SendClicked);

		public void Tap(string buttonText) => Tap(Find<Button>(OnMain(Top), b => b.Text == buttonText));

		public void Tap(View view) => OnMain(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view));

		public void Tap(Cell cell) => OnMain(() => ((ITableViewController)cell.Parent).Model.RowSelected(cell));

		public void Tap(ToolbarItem item) => OnMain(((IMenuItemController)item).Activate);

		public void Type(InputView entry, string text) => OnMain(() =>
		{
			entry.Focus();
			entry.Text = text;
		});

		/// <summary>
		/// Waits for a dialog with this title, then answers it with one of its buttons.
		/// </summary>
		public Dialog Answer(string title, string button)
		{
			var dialog = WaitFor(() => Phone.Activity.Dialogs.LastOrDefault(d => d.Title == title), "the dialog " + title);
			OnMain(() => Phone.Activity.AnswerDialog(button));
			return dialog;
		}

		/// <summary>
		/// Brings the phone back to the incidents with nothing open and nobody signed in.
		/// </summary>
		public void Reset()
		{
			WaitForLine("[screen] WalkthroughPage");
			var quiet = DateTime.UtcNow.AddSeconds(1.5);
			while (DateTime.UtcNow < quiet)
			{
				OnMain(() =>
				{
					while (Phone.Activity.Dialogs.Count > 0)
						Phone.Activity.Dialogs.RemoveAt(0);
					if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
					{
						Application.Current.MainPage.Navigation.PopModalAsync();
						quiet = DateTime.UtcNow.AddSeconds(1.5);
					}
				});
				Thread.Sleep(100);
			}
			OnMain(() =>
			{
				// The user has seen the profile page once already and filters nothing.
				MySettings.LastSeenProfile = 1;
				MySettings.Current.CurrentFilter = null;
				MySettings.Current.AppStartFilter = null;
				Plugin.Connectivity.CrossConnectivity.Current.AirplaneMode = false;
				if (MySettings.Current.IsLoggedIn)
					DependencyService.Get<IAuthentication>().Logout(false);
			});
		}

		/// <summary>
		/// Opens the login page, as a tap on the menu header does when signed out.
		/// </summary>
		public LoginPage OpenLogin()
		{
			OnMain(() =>
			{
				var menu = (PellaRel.Droid.MenuRenderer)Phone.Activity.RendererOf(((MenuPage)((FlyoutPage)Application.Current.MainPage).Flyout).Content);
				menu.Control.GetHeaderView(0).FindViewById<Android.Widget.TextView>(PellaRel.Droid.Resource.Id.userName).PerformClick();
			});
			return WaitForPage<LoginPage>();
		}

		/// <summary>
		/// Signs in through the login page with a new account made on the server.
		/// </summary>
		public string SignIn(string email = null, LoginPage login = null)
		{
			email = email ?? NewAccount();
			var start = DateTime.UtcNow;
			login = login ?? OpenLogin();
			Type(Find<Entry>(login, e => e.IsPassword == false), email);
			Type(Find<Entry>(login, e => e.IsPassword), "secret1");
			Tap(Find<Button>(login, b => b.Text == "Sign in"));
			WaitFor(() => MySettings.Current.IsLoggedIn && !(Top() is LoginPage), "the sign-in");
			// The initial sync stamps LastSync, then registers the device for push when it can.
			WaitFor(() => MySettings.Current.LastSync >= start, "the initial sync");
			if (OnMain(() => DependencyService.Get<IPushNotifications>().IsRegistered))
				WaitFor(() => Server("GET", "/push/installation")["data"].Any(), "the push registration");
			return email;
		}

		/// <summary>
		/// Opens a page of the side menu by its index, as MenuPage numbers them.
		/// </summary>
		public T OpenDetail<T>(int index) where T : Page
		{
			var before = OnMain(() =>
			{
				var root = (FlyoutPage)Application.Current.MainPage;
				((MenuPage)root.Flyout).FindByName<MenuView>("MenuView").OnNavigationItemSelected(new NavigationItemSelectedEventArgs { Index = index });
				return root.Detail;
			});
			return WaitFor(() => ((FlyoutPage)Application.Current.MainPage).Detail != before ? Top() as T : null, typeof(T).Name);
		}

		/// <summary>
		/// Opens the incidents from the menu and waits until they have loaded.
		/// </summary>
		public IncidentsPage OpenIncidents()
		{
			var page = OpenDetail<IncidentsPage>(0);
			WaitFor(() => !((IncidentsViewModel)page.BindingContext).IsBusy, "the loaded incidents");
			return page;
		}

		/// <summary>
		/// Opens the filter from the incidents' toolbar; it waits while the incidents load (and,
		/// with ads, a while longer).
		/// </summary>
		public FilterPage OpenFilter()
		{
			var incidents = OpenIncidents();
			Tap(OnMain(() => incidents.ToolbarItems.First()));
			return WaitForPage<FilterPage>();
		}

		/// <summary>
		/// Opens the profile from the user cell of the settings.
		/// </summary>
		public ProfileUpdatePage OpenProfileUpdate()
		{
			Tap(Find<UserCell>(OpenDetail<SettingsPage>(4)));
			return WaitForPage<ProfileUpdatePage>();
		}

		/// <summary>
		/// Scrolls a list until the row at the index shows; gives its cell.
		/// </summary>
		public Cell ScrollTo(ListView list, int index) => OnMain(() => Phone.Activity.ScrollTo(list, index));

		/// <summary>
		/// Taps a row of a list.
		/// </summary>
		public void TapRow(ListView list, int index) => OnMain(() => list.NotifyRowTapped(index, Phone.Activity.ScrollTo(list, index)));

		static int accounts;

		readonly HttpClient http = new HttpClient();

		public string NewAccount()
		{
			var email = $"user{Interlocked.Increment(ref accounts)}-{Guid.NewGuid():N}@pellarel.example";
			Server("POST", "/auth/signup", null, new Dictionary<string, string> { ["email"] = email, ["password"] = "secret1", ["password_confirmation"] = "secret1" });
			return email;
		}

		/// <summary>
		/// Posts JSON to the web API stand-in with the app's token.
		/// </summary>
		public void ServerJson(string path, string json) =>
			Server("POST", path, null, new StringContent(json, System.Text.Encoding.UTF8, "application/json"));

		public JToken Server(string method, string path, string token = null, Dictionary<string, string> form = null) =>
			Server(method, path, token, form == null ? null : new FormUrlEncodedContent(form));

		/// <summary>
		/// Asks the web API stand-in directly, with the app's token unless another is given.
		/// </summary>
		JToken Server(string method, string path, string token, HttpContent content)
		{
			HttpResponseMessage Send(string bearer)
			{
				var request = new HttpRequestMessage(new HttpMethod(method), ServerUrl.TrimEnd('/') + path) { Content = content };
				request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
				return http.SendAsync(request).Result;
			}
			token = token ?? MySettings.Current.AuthenticationToken;
			var response = Send(token);
			// The app's tokens expire within seconds here; the test trades an expired one in.
			if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && token != null)
			{
				var refresh = new HttpRequestMessage(HttpMethod.Get, ServerUrl + "auth/refresh");
				refresh.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
				var refreshed = http.SendAsync(refresh).Result;
				if (refreshed.IsSuccessStatusCode)
					response = Send(refreshed.Headers.GetValues("Authorization").First().Substring(7));
			}
			var body = response.Content.ReadAsStringAsync().Result;
			Assert.True(response.IsSuccessStatusCode, $"{method} {path}: {(int)response.StatusCode} {body}");
			return body.Length > 0 ? JToken.Parse(body) : null;
		}
	}
}
