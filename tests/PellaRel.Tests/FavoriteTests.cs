/*
 * Drives the favourite features through the shared phone: the prompt to keep a new filter, storing
 * a favourite or switching its notifications with a sign-in in between, the favourites list and
 * its menu, syncing favourites with the server, and the app-start filter. Each test saves a filter
 * through the filter store on the main thread. Where a page needs it, the test makes that filter
 * current before opening the page. It then taps through the pages and waits until the stored copy
 * of the filter changes.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PellaRel.Tests
{
	/// <summary>
	/// The "Phone" collection gives these tests the same PhoneFixture as the other classes in that
	/// collection, and xunit runs them one after another rather than in parallel.
	/// </summary>
	[Collection("Phone")]
	public class FavoriteTests
	{
		readonly PhoneFixture phone;

		public FavoriteTests(PhoneFixture fixture)
		{
			phone = fixture;
			// xunit builds a new instance for every test, so each test starts from a reset phone
			// and nothing carries over from the previous test.
			phone.Reset();
		}

		/// <summary>
		/// Resolved again on every use instead of being kept in a field.
		/// </summary>
		IStore<Filter> Store => DependencyService.Get<IStoreManager>().FilterStore;

		/// <summary>
		/// Fills the three other selections with "All" and returns the same instance, so the caller
		/// can later use its Name and Id.
		/// </summary>
		Filter Saved(string states, bool favorite = false)
		{
			var filter = new Filter { SelectedStates = states, SelectedHighways = "All", SelectedRoads = "All", SelectedCategories = "All", IsFavorite = favorite };
			// The insert is waited for inside the main-thread call, so the filter is stored before
			// the test goes on.
			phone.OnMain(() => Store.InsertAsync(filter).Wait());
			return filter;
		}

		Filter Stored(string name) => phone.OnMain(() => Store.GetItemAsync(name).Result);

		IncidentsPage OpenIncidentsOn(Filter filter)
		{
			// The current filter is set before the page opens, so the page opens on this filter.
			phone.OnMain(() => MySettings.Current.CurrentFilter = filter.Name);
			return phone.OpenIncidents();
		}

		[Fact]
		public void ANewFilterAsksOnceToBeKeptAndClosingMarksItAsked()
		{
			var filter = Saved("BE");
			var page = OpenIncidentsOn(filter);
			// A filter that has just been saved has not been asked about yet, so the prompt grid
			// is expected to be showing.
			var ask = page.FindByName<Grid>("GridAskForFavorite");
			Assert.True(ask.IsVisible);

			// The grid's first image is tapped to close the prompt.
			phone.Tap(phone.OnMain(() => ask.Children.OfType<Image>().First()));
			// The wait covers both effects of closing: the grid hides and the stored filter is
			// marked as asked.
			phone.WaitFor(() => !ask.IsVisible && Stored(filter.Name).AskedForFavorite, "the asked filter");
			Assert.False(Stored(filter.Name).IsFavorite);

			// Reopening on the same filter must not ask again, because AskedForFavorite is now
			// stored.
			page = OpenIncidentsOn(filter);
			Assert.False(page.FindByName<Grid>("GridAskForFavorite").IsVisible);
		}

		[Fact]
		public void StoringAsFavouriteWhenSignedOutSignsInFirst()
		{
			var filter = Saved("HH");
			var page = OpenIncidentsOn(filter);

			// Tapping the grid's first label while signed out brings up the login page first; the
			// keep request still takes effect once SignIn completes.
			phone.Tap(phone.OnMain(() => page.FindByName<Grid>("GridAskForFavorite").Children.OfType<Label>().First()));
			phone.SignIn(login: phone.WaitForPage<LoginPage>());

			phone.WaitFor(() => Stored(filter.Name).IsFavorite, "the favourite");
		}

		[Fact]
		public void InsertingAFilterWithAKnownIdStoresItsNewData()
		{
			var filter = Saved("SH,MV");
			Assert.NotNull(Stored(filter.Name));
			var changed = new Filter { Id = filter.Id, SelectedStates = "SH,MV,BB", SelectedHighways = "All", SelectedRoads = "All", SelectedCategories = "All" };
			phone.OnMain(() => Store.InsertAsync(changed).Wait());

			Assert.NotNull(Stored(changed.Name));
			Assert.Null(Stored(filter.Name));
		}

		[Fact]
		public void NotificationsSwitchedWhenSignedOutSwitchAfterSigningIn()
		{
			var filter = Saved("NI", favorite: true);
			// Called while signed out, the toggle leads to the login page; the stored value only
			// switches after SignIn.
			phone.OnMain(() => App.FavoriteService.ToggleNotifications(filter));
			phone.SignIn(login: phone.WaitForPage<LoginPage>());

			phone.WaitFor(() => !Stored(filter.Name).NotificationsEnabled, "the switched notifications");
			Assert.True(Stored(filter.Name).IsFavorite);
		}

		[Fact]
		public void TheHeartTogglesAFavouriteAfterSigningIn()
		{
			var filter = Saved("HE");
			phone.OnMain(() => MySettings.Current.CurrentFilter = filter.Name);
			var page = phone.OpenFilter();
			// The history cell is looked up again before each tap instead of being kept, so the
			// second tap uses whatever cell the section shows at that point.
			FilterCellView Heart() => (FilterCellView)phone.WaitFor(() => page.FindByName<TableSection>("TableSectionFilters").OfType<FilterCell>()
				.FirstOrDefault(c => ((Filter)c.BindingContext).Name == filter.Name), "the history cell").View;

			phone.Tap(phone.Find<HeartImage>(Heart()));
			phone.SignIn(login: phone.WaitForPage<LoginPage>());
			phone.WaitFor(() => Stored(filter.Name).IsFavorite, "the favourite");

			// The second tap happens while signed in, so no login page is expected and the
			// favourite is removed directly.
			phone.Tap(phone.Find<HeartImage>(Heart()));
			phone.WaitFor(() => !Stored(filter.Name).IsFavorite, "the removed favourite");
		}

		[Fact]
		public void TheFavouritesListCountsAndItsMenuSwitchesTheSettings()
		{
			phone.SignIn();
			var saarland = Saved("SL,RP", favorite: true);
			Saved("BY,BW", favorite: true);
			var page = phone.OpenDetail<FavoritesPage>(3);
			var vm = (FavoritesViewModel)page.BindingContext;
			var list = page.FindByName<ListView>("ListViewFavorites");
			// At least three rows means the initial filter plus the two saved here; IsBusy is
			// checked so the counts have finished loading.
			phone.WaitFor(() => vm.FiltersSorted.Count >= 3 && !vm.IsBusy, "the favourites");

			var incidents = phone.OnMain(() => DependencyService.Get<IStoreManager>().IncidentStore.GetItemsAsync().Result.ToList());
			var initial = phone.OnMain(() => vm.FiltersSorted.Single(f => f.IsInitial));
			Assert.Equal(incidents.Count, initial.IncidentsCount);
			Assert.Equal(incidents.Count(i => i.CategoryString == "CONSTRUCTION"), initial.ConstructionsCount);
			var saarlandCount = phone.OnMain(() => vm.FiltersSorted.Single(f => f.Name == saarland.Name).IncidentsCount);
			// The "SL,RP" filter is expected to count exactly the incidents whose StateString is
			// Saarland or Rheinland-Pfalz.
			Assert.Equal(incidents.Count(i => i.StateString == "Saarland" || i.StateString == "Rheinland-Pfalz"), saarlandCount);

			void Choose(string choice)
			{
				var index = phone.OnMain(() => vm.FiltersSorted.ToList().FindIndex(f => f.Name == saarland.Name));
				var cell = (ViewCell)phone.ScrollTo(list, index);
				// The image in the row that has a gesture recognizer opens the "Edit favourite"
				// choices.
				phone.Tap(phone.Find<Image>(cell.View, i => i.GestureRecognizers.Any()));
				phone.Answer("Edit favourite", choice);
			}

			Choose("Show at app start");
			phone.WaitFor(() => vm.FiltersSorted.FirstOrDefault()?.Name == saarland.Name, "the app-start filter first");
			Assert.Equal(saarland.Name, MySettings.Current.AppStartFilter);

			Choose("Turn notifications off");
			phone.WaitFor(() => !Stored(saarland.Name).NotificationsEnabled, "the switched notifications");

			Choose("Don't show at app start");
			phone.WaitFor(() => MySettings.Current.AppStartFilter == null, "the cleared app-start filter");

			// Tapping a favourite shows its incidents.
			phone.TapRow(list, phone.OnMain(() => vm.FiltersSorted.ToList().FindIndex(f => f.Name == saarland.Name)));
			phone.WaitForPage<IncidentsPage>();
			Assert.Equal(saarland.Name, MySettings.Current.CurrentFilter);
			// Going back to the favourites page is needed before Choose runs again.
			phone.OnMain(() => phone.Top().Navigation.PopAsync());
			phone.WaitForPage<FavoritesPage>();

			Choose("Remove");
			phone.WaitFor(() => vm.FiltersSorted.All(f => f.Name != saarland.Name), "the removed favourite");
		}

		[Fact]
		public void TheStoreSyncPullsAndPushesTheFavourites()
		{
			phone.SignIn();
			var mine = Saved("NW", favorite: true);
			// A fresh id gives the server a filter that the phone does not have yet.
			var theirs = Guid.NewGuid().ToString();
			phone.ServerJson("/filters", $"{{\"id\":\"{theirs}\",\"states\":\"SN\",\"highways\":\"All\",\"roads\":\"All\",\"categories\":\"All\",\"notifications_enabled\":true,\"is_deleted\":false}}");

			// Each try runs the change on the main thread and backdates LastSync by ten minutes so
			// that Pause and Resume start a store sync. A failed five-second wait shows up as
			// Xunit's TrueException; it is swallowed on the first two tries and thrown on the
			// third.
			void RegularSync(Func<bool> synced, string what, Action change = null)
			{
				// A sync still running stamps LastSync when it ends and so may hold this one back, or
				// writes back what it read before the change; then the user changes it again if need
				// be, leaves and comes back once more.
				for (var tries = 1; ; tries++)
				{
					phone.OnMain(() =>
					{
						change?.Invoke();
						MySettings.Current.LastSync = DateTime.UtcNow.AddMinutes(-10);
					});
					phone.Phone.Pause();
					phone.Phone.Resume();
					try { phone.WaitFor(synced, what, 5); return; }
					catch (Xunit.Sdk.TrueException) when (tries < 3) { }
				}
			}

			RegularSync(() => phone.Server("GET", "/filters")["data"].Any(f => f["states"].ToString() == "NW"), "the pushed favourite");
			// The pulled filter is stored under its four selections joined by "|".
			phone.WaitFor(() => Stored("SN|All|All|All")?.IsFavorite == true, "the pulled favourite");

			RegularSync(() => phone.Server("GET", "/filters")["data"].All(f => f["states"].ToString() != "NW"), "the deleted favourite", () =>
			{
				// The filter is read fresh and toggled only while it is still a favourite, so a
				// retry cannot switch it back on.
				var filter = Store.GetItemAsync(mine.Name).Result;
				if (filter.IsFavorite)
					App.FavoriteService.ToggleFavorite(filter).Wait();
			});
		}
	

		[Fact]
		public void TheNextStartOpensOnTheAppStartFilter()
		{
			var filter = Saved("MV", favorite: true);
			phone.OnMain(() =>
			{
				MySettings.Current.AppStartFilter = filter.Name;
				// CurrentFilter is cleared, so after the restart its value can only come from
				// AppStartFilter.
				MySettings.Current.CurrentFilter = null;
			});

			var tours = phone.CountLines("[screen] WalkthroughPage");
			phone.Restart();

			Assert.Equal(filter.Name, MySettings.Current.CurrentFilter);
			// The walkthrough opens on the first start only.
			System.Threading.Thread.Sleep(1500);
			Assert.Equal(tours, phone.CountLines("[screen] WalkthroughPage"));
			var page = phone.WaitForPage<IncidentsPage>();
			phone.WaitFor(() => ((IncidentsViewModel)page.BindingContext).CurrentFilter?.Name == filter.Name, "the app-start filter");
		}
	}
}
