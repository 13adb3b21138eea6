/*
 * Checks filters in two ways. FilterTests builds Filter objects directly and checks their display
 * names, while FilterPageTests drives the filter pages on the shared phone. The page tests open an
 * options page from a cell, tick or untick options, confirm with the first toolbar item and
 * return. Leaving the filter page saves the filter and makes it current, under its four selections
 * joined by "|". The tests also cover the limits on the number of options, a missing category, the
 * reset, and the filter history.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PellaRel.Tests
{
	/// <summary>
	/// A plain test class with no collection or fixture, since it only builds Filter objects.
	/// </summary>
	public class FilterTests
	{
		[Fact]
		public void DisplayNameTranslatesCategoriesAndNamesTheInitialFilter()
		{
			var initial = new Filter { SelectedStates = "All", SelectedHighways = "All", SelectedRoads = "All", SelectedCategories = "All" };
			var roadworks = new Filter { SelectedStates = "SL", SelectedHighways = "All", SelectedRoads = "All", SelectedCategories = "CONSTRUCTION,HAZARD" };

			Assert.Equal("All incidents", initial.DisplayName);
			// The "All" highways and roads are left out of the name, and CONSTRUCTION is shown as
			// Roadworks.
			Assert.Equal("SL|Roadworks,Hazard", roadworks.DisplayName);
		}
	}

	[Collection("Phone")]
	public class FilterPageTests
	{
		readonly PhoneFixture phone;

		public FilterPageTests(PhoneFixture fixture)
		{
			phone = fixture;
			phone.Reset();
		}

		/// <summary>
		/// Taps the named cell on the filter page and returns the options page it opens.
		/// </summary>
		FilterOptionsPage OpenOptions(FilterPage page, string cell)
		{
			phone.Tap(page.FindByName<Cell>(cell));
			return phone.WaitForPage<FilterOptionsPage>();
		}

		CheckmarkCellView Option(FilterOptionsPage page, string name) =>
			phone.Find<CheckmarkCellView>(page, c => c.Text == name);

		void DeselectAll(FilterOptionsPage page) => phone.Tap(phone.Find<TextCell>(page, c => c.Text == "Deselect all"));

		/// <summary>
		/// The first toolbar item confirms the options; it checks the selection before returning to
		/// the filter page.
		/// </summary>
		void Done(FilterOptionsPage page) => phone.Tap(phone.OnMain(() => page.ToolbarItems.First()));

		void Back() => phone.OnMain(() => phone.Top().Navigation.PopAsync());

		[Fact]
		public void OptionsNarrowTheHighwaysAndTheSavedFilterBecomesCurrent()
		{
			var page = phone.OpenFilter();
			var states = OpenOptions(page, "FilterStatesCellView");
			// The login, opened from the menu header and closed again, leaves the same 16 rows.
			phone.OpenLogin();
			phone.OnMain(() => Application.Current.MainPage.Navigation.PopModalAsync());
			phone.WaitForPage<FilterOptionsPage>();
			// All 16 states are expected, even after the login was opened from the menu and closed
			// again.
			Assert.Equal(16, phone.OnMain(() => PhoneFixture.Descendants(states).OfType<CheckmarkCellView>().Count()));
			DeselectAll(states);
			Assert.All(phone.OnMain(() => PhoneFixture.Descendants(states).OfType<CheckmarkCellView>().ToList()), c => Assert.False(c.IsChecked));
			phone.Tap(Option(states, "Saarland"));
			Done(states);
			phone.WaitFor(() => page.FindByName<TextCell>("FilterStatesCellView").Detail == "SL", "the chosen state");

			// Only the motorways of the checked state are offered.
			var highways = OpenOptions(page, "FilterHighwaysCellView");
			var offered = phone.OnMain(() => PhoneFixture.Descendants(highways).OfType<CheckmarkCellView>().Select(c => c.Text).ToList());
			// With only SL checked, exactly these six motorways are offered; both lists are sorted
			// so the order on the page does not matter.
			Assert.Equal(new[] { "A1", "A6", "A8", "A62", "A620", "A623" }.OrderBy(n => n), offered.OrderBy(n => n));
			DeselectAll(highways);
			phone.Tap(Option(highways, "A620"));
			Done(highways);
			phone.WaitForPage<FilterPage>();
			var roads = OpenOptions(page, "FilterRoadsCellView");
			DeselectAll(roads);
			phone.Tap(Option(roads, "B41"));
			Done(roads);
			phone.WaitForPage<FilterPage>();

			Back();
			// The saved name joins states, highway, road and categories: "SL|A620|B41|All".
			phone.WaitFor(() => MySettings.Current.CurrentFilter == "SL|A620|B41|All", "the saved filter");
			var saved = phone.OnMain(() => DependencyService.Get<IStoreManager>().FilterStore.GetItemAsync("SL|A620|B41|All").Result);
			Assert.NotNull(saved);
			// A street of either list passes, in the app as on the server.
			var vm = (IncidentsViewModel)phone.OpenIncidents().BindingContext;
			// WaitFor returns the street list once it is not null, which means at least one
			// incident has loaded.
			var streets = phone.WaitFor(() => vm.IncidentsSorted.Count > 0 ? vm.IncidentsSorted.Select(i => i.StreetString).ToList() : null, "the narrowed incidents");
			// Only A620 and B41 remain, so an incident passes when it matches either the highway
			// or the road list.
			Assert.Equal(new[] { "A620", "B41" }, streets.OrderBy(n => n));
		}

		[Fact]
		public void MoreThanFiveOrNoOptionsAreRefused()
		{
			var states = OpenOptions(phone.OpenFilter(), "FilterStatesCellView");
			DeselectAll(states);
			Done(states);
			phone.Answer("Invalid selection", "OK");

			// Ticking six states is refused, the same as ticking none.
			foreach (var name in new[] { "Bayern", "Berlin", "Bremen", "Hamburg", "Hessen", "Saarland" })
				phone.Tap(Option(states, name));
			Done(states);
			phone.Answer("Invalid selection", "OK");
			Assert.IsType<FilterOptionsPage>(phone.OnMain(phone.Top));

			// Tapping Saarland again unticks it, leaving five, which is accepted and returns to
			// the filter page.
			phone.Tap(Option(states, "Saarland"));
			Done(states);
			phone.WaitForPage<FilterPage>();
		}

		[Fact]
		public void LeavingWithoutACategoryAlertsAndResetsTheFilter()
		{
			var page = phone.OpenFilter();
			var categories = OpenOptions(page, "FilterCategoriesCellView");
			// Every category shows its translated name, none its raw upper-case one.
			Assert.DoesNotContain(phone.OnMain(() => PhoneFixture.Descendants(categories).OfType<CheckmarkCellView>().Select(c => c.Text).ToList()), text => text == text.ToUpperInvariant());
			DeselectAll(categories);
			// The options page is popped instead of confirmed, so the empty category selection
			// reaches the filter page unchecked.
			phone.OnMain(() => phone.Top().Navigation.PopAsync());
			phone.WaitForPage<FilterPage>();

			Back();
			phone.Answer("Filter not saved", "OK");
			// After the alert the filter is not saved and no filter is current.
			Assert.Null(MySettings.Current.CurrentFilter);

			// Reset checks every option again.
			page = phone.OpenFilter();
			phone.Tap(phone.Find<TextCell>(page, c => c.Text == "Reset"));
			phone.WaitFor(() => page.FindByName<TextCell>("FilterCategoriesCellView").Detail == "All", "the reset options");
		}

		[Fact]
		public void TheHistoryListsTheInitialFilterFirstAndResetsToTheFavourites()
		{
			var store = DependencyService.Get<IStoreManager>().FilterStore;
			phone.OnMain(() => store.InsertAsync(new Filter { SelectedStates = "BY", SelectedHighways = "All", SelectedRoads = "All", SelectedCategories = "All" }).Wait());
			var page = phone.OpenFilter();
			// More than one cell means the initial filter plus the BY filter inserted above.
			var history = phone.WaitFor(() => page.FindByName<TableSection>("TableSectionFilters").OfType<FilterCell>().ToList() is var cells && cells.Count > 1 ? cells : null, "the history");
			Assert.True(((Filter)history[0].BindingContext).IsInitial);
			Assert.Contains(history, c => ((Filter)c.BindingContext).Name == "BY|All|All|All");

			phone.Tap(phone.Find<TextCell>(page, c => c.Text == "Reset history"));
			phone.WaitFor(() => !page.FindByName<TableSection>("TableSectionFilters").OfType<FilterCell>().Any(c => ((Filter)c.BindingContext).Name == "BY|All|All|All"), "the reset history");

			// Tapping a filter of the history makes it current.
			phone.Tap(page.FindByName<TableSection>("TableSectionFilters").OfType<FilterCell>().First());
			phone.WaitFor(() => phone.Top() is IncidentsPage, "the incidents");
			// The first history cell is the initial filter, named "All|All|All|All".
			Assert.Equal("All|All|All|All", MySettings.Current.CurrentFilter);

			// The removed filter stays removed after the store sync of a sign-in.
			phone.SignIn();
			// The sign-in syncs the stores, and the BY filter removed from the history must not
			// come back.
			Assert.Null(phone.OnMain(() => store.GetItemAsync("BY|All|All|All").Result));
		}
	}
}
