/*
 * Checks the incident list, map and details pages on the shared phone, and two helpers that run
 * without it: MetersAway and FilterBy. The list test empties the cached incidents and opens the
 * list twice. Each time it checks the nearest-first order, the parsed fields and views of the
 * first row, and paging by ten up to 31. Other tests cover an empty result, the offline banner, a
 * failed navigation push, the details page with its pin, and the map's pins.
 */
using System;
using System.Linq;
using Position = GeoJSON.Net.Geometry.Position;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace PellaRel.Tests
{
	[Collection("Phone")]
	public class IncidentTests
	{
		readonly PhoneFixture phone;

		public IncidentTests(PhoneFixture fixture)
		{
			phone = fixture;
			phone.Reset();
		}

		[Fact]
		public void TheListLoadsTheNearestIncidentsAndMorePagesToTheEnd()
		{
			// Nothing cached yet, as on a fresh install; the second opening finds the first one's
			// incidents in the database, as the next start does.
			phone.OnMain(() => Database.Connection.DeleteAll<Incident>());
			// Two openings: the first loads with nothing cached, the second with the first one's
			// incidents in the database.
			for (var opening = 0; opening < 2; opening++)
			{
				var page = phone.OpenDetail<IncidentsPage>(0);
				var vm = (IncidentsViewModel)page.BindingContext;
				var list = page.FindByName<InfiniteListView>("ListViewIncidents");
				phone.WaitFor(() => vm.IncidentsSorted.Count > 0, "the first page");
				// The first page holds exactly ten incidents.
				Assert.Equal(10, phone.OnMain(() => vm.IncidentsSorted.Count));

				var here = MyHelper.CurrentPosition;
				var distances = phone.OnMain(() => vm.IncidentsSorted.Select(i => here.DistanceTo(i.Position)).ToList());
				// Distances from MyHelper.CurrentPosition must already be in ascending order.
				Assert.Equal(distances.OrderBy(d => d), distances);
				var market = phone.OnMain(() => vm.IncidentsSorted.Single(i => i.StreetString == "K12"));
				// The K12 incident's Street is the shared Road.Default instance rather than a road
				// of its own.
				Assert.Same(Road.Default, market.Street);
				var first = phone.OnMain(() => vm.IncidentsSorted[0]);
				Assert.Equal("A620", first.Street.Name);
				Assert.Equal("SL", first.State.ShortName);
				Assert.Equal("CONGESTION", first.Category.Name);

				// ScrollTo returns the realized cell for the row, which gives access to its views.
				var cell = (IncidentCellView)((ViewCell)phone.ScrollTo(list, 0)).View;
				Assert.Equal("A620", PhoneFixture.Descendants(cell).OfType<StreetSignView>().Single().Street);
				Assert.Equal("~12 min", ((Label)PhoneFixture.Descendants(cell).OfType<DelayView>().Single().Content).Text);
				Assert.Equal("~3 km", ((Label)PhoneFixture.Descendants(cell).OfType<ExtentView>().Single().Content).Text);
				Assert.Equal("Saarlouis > Saarbrücken", PhoneFixture.Descendants(cell).OfType<Label>().First(l => l.FormattedText != null).FormattedText.ToString());

				// Each time the last row shows, the next page loads, until all 31 have come.
				foreach (var expected in new[] { 20, 30, 31 })
				{
					// Scrolling to the last row loads the next page; the wait also requires
					// IsLoadingMore to be false, and the count goes 10, 20, 30, 31.
					var count = phone.OnMain(() => vm.IncidentsSorted.Count);
					phone.ScrollTo(list, count - 1);
					phone.WaitFor(() => vm.IncidentsSorted.Count > count && !vm.IsLoadingMore, "the next page");
					Assert.Equal(expected, phone.OnMain(() => vm.IncidentsSorted.Count));
				}
				phone.ScrollTo(list, 30);
				System.Threading.Thread.Sleep(500);
				// Showing the last row once more must not load anything, because the store reports
				// that no more items are available.
				Assert.False(phone.OnMain(() => DependencyService.Get<IStoreManager>().IncidentStore.MoreItemsAvailable));
				Assert.Equal(31, phone.OnMain(() => vm.IncidentsSorted.Count));
				// 31 distinct ids means the pages did not overlap.
				Assert.Equal(31, phone.OnMain(() => vm.IncidentsSorted.Select(i => i.Id).Distinct().Count()));
			}
		}

		[Fact]
		public void AnEmptyResultAndALostConnectionShowTheirStates()
		{
			// A saved filter that nothing matches.
			var filter = new Filter { SelectedStates = "HB", SelectedHighways = "All", SelectedRoads = "All", SelectedCategories = "WEATHER" };
			phone.OnMain(() => DependencyService.Get<IStoreManager>().FilterStore.InsertAsync(filter).Wait());
			phone.OnMain(() => MySettings.Current.CurrentFilter = filter.Name);
			var page = phone.OpenDetail<IncidentsPage>(0);
			var vm = (IncidentsViewModel)page.BindingContext;
			phone.WaitFor(() => vm.NoIncidentsFound, "the no-incidents state");
			// When nothing is found, the list itself is hidden.
			Assert.False(page.FindByName<InfiniteListView>("ListViewIncidents").IsVisible);

			phone.OnMain(() => Plugin.Connectivity.CrossConnectivity.Current.AirplaneMode = true);
			phone.WaitFor(() => page.FindByName<Grid>("GridNoInternetConnection").IsVisible, "the offline banner");
			// A page opened while offline shows it too.
			var offline = phone.OpenDetail<IncidentsPage>(0);
			phone.WaitFor(() => offline.FindByName<Grid>("GridNoInternetConnection").IsVisible, "the offline banner of a new page");

			// Closing the banner hides it on the main thread.
			var banner = offline.FindByName<Grid>("GridNoInternetConnection");
			var onMain = true;
			// The &= keeps onMain false from the first IsVisible change that arrives off the main
			// thread; changes to other properties are ignored.
			banner.PropertyChanged += (sender, e) => onMain &= e.PropertyName != "IsVisible" || phone.Phone.Loop.IsMainThread;
			phone.Tap(phone.OnMain(() => banner.Children.OfType<Image>().First()));
			phone.WaitFor(() => !banner.IsVisible, "the closed banner");
			Assert.True(onMain);
		}

		[Fact]
		public void AFailedPushLetsTheNextPushThrough()
		{
			var incidents = phone.OpenIncidents();
			// The page is shown already, so pushing it again fails.
			var push = phone.OnMain(() => MyNavigation.PushAsync(incidents.Navigation, incidents));
			// The page is already on the stack, so the second push throws.
			Assert.ThrowsAny<Exception>(() => push.GetAwaiter().GetResult());

			// The first toolbar item opens the filter page, which shows that the failed push did
			// not block the next one.
			phone.Tap(phone.OnMain(() => incidents.ToolbarItems.First()));
			phone.WaitForPage<FilterPage>();
		}

		[Fact]
		public void TappingAnIncidentShowsItsDetailsWithItsDistance()
		{
			var page = phone.OpenDetail<IncidentsPage>(0);
			var vm = (IncidentsViewModel)page.BindingContext;
			phone.WaitFor(() => vm.IncidentsSorted.Count > 0, "the incidents");
			// The incident is taken before the tap so its fields can be compared with the details
			// page.
			var incident = phone.OnMain(() => vm.IncidentsSorted[0]);

			phone.TapRow(page.FindByName<InfiniteListView>("ListViewIncidents"), 0);

			var details = phone.WaitForPage<IncidentPage>();
			// Its category by name and its time, local and short.
			var texts = phone.OnMain(() => PhoneFixture.Descendants(details).OfType<Label>().Select(l => l.Text).ToList());
			Assert.Contains("Congestion", texts);
			// The expected time is UpdatedAt in local time, short format, formatted on the main
			// thread.
			Assert.Contains(phone.OnMain(() => incident.UpdatedAt.ToLocalTime().ToString("t")), texts);
			var map = details.FindByName<Map>("MapIncident");
			var pin = phone.WaitFor(() => map.Pins.SingleOrDefault(), "the pin");
			// The pin label is the MetersAway text followed by " away".
			Assert.Equal($"{MyHelper.CurrentPosition.MetersAway(incident.Position)} away", pin.Label);
			Assert.Equal(incident.Latitude, map.VisibleRegion.Center.Latitude);
		}

		[Fact]
		public void TheMapPinsTheIncidentsAroundTheDeviceAndOpensTheirDetails()
		{
			var page = phone.OpenDetail<MapPage>(2);
			var vm = (IncidentsViewModel)page.BindingContext;
			var map = page.FindByName<Map>("MapIncidents");
			// One pin for each filtered incident, and at least one pin.
			phone.WaitFor(() => map.Pins.Count > 0 && map.Pins.Count == vm.IncidentsFiltered.Count, "the pins");
			Assert.Equal(MyHelper.CurrentPosition.Latitude, map.VisibleRegion.Center.Latitude);
			Assert.Equal(MyHelper.CurrentPosition.Longitude, map.VisibleRegion.Center.Longitude);

			// SendMarkerClick acts as a tap on the first pin.
			phone.OnMain(() => map.Pins[0].SendMarkerClick());
			var details = phone.WaitForPage<IncidentPage>().FindByName<Map>("MapIncident");
			Assert.Equal(map.Pins[0].Position, phone.WaitFor(() => details.Pins.SingleOrDefault(), "the pin").Position);
		}

		/// <summary>
		/// The expected texts round up: 0.4321 km is 432.1 m and gives 433m, 3.46 km gives 3.5km,
		/// and 12.3 km gives 13km.
		/// </summary>
		[Theory]
		[InlineData(0, "0m")]
		[InlineData(0.4321, "433m")]
		[InlineData(3.46, "3.5km")]
		[InlineData(12.3, "13km")]
		public void MetersAwayGivesMetresBelowOneKilometreOneDecimalUpToTenAndWholeKilometresAbove(double km, string text)
		{
			// One degree of latitude is 60 nautical miles in DistanceTo's reckoning.
			var degrees = km / (60 * 1.1515 * 1.609344);
			// Replacing "," with "." lets the text match in cultures that use a decimal comma.
			Assert.Equal(text, new Position(51.3, 7).MetersAway(new Position(51.3 + degrees, 7)).Replace(',', '.'));
		}

		[Fact]
		public void FilterByNarrowsByStateHighwayRoadAndCategory()
		{
			var saarland = new State { Name = "Saarland", ShortName = "SL" };
			Incident At(string state, string street, string category) =>
				new Incident { StateString = state, StreetString = street, CategoryString = category };
			var incidents = new[] { At("Saarland", "A1", "ACCIDENT"), At("Saarland", "B41", "ACCIDENT"), At("Bayern", "A9", "ACCIDENT"), At("Saarland", "A1", "WEATHER") };

			var filter = new Filter { SelectedStates = "SL", SelectedHighways = "A1", SelectedRoads = "All", SelectedCategories = "ACCIDENT" };
			// States, highways and categories are added to the filter's collections in addition to
			// the Selected strings.
			filter.States.Add(saarland);
			filter.Highways.Add(new Road { Name = "A1" });
			filter.Categories.Add(new Category { Name = "ACCIDENT" });

			// Only the first incident passes: the second fails on the highway, the third on the
			// state, the fourth on the category.
			Assert.Equal(new[] { incidents[0] }, incidents.ToList().FilterBy(filter));
			var all = new Filter { SelectedStates = "All", SelectedHighways = "All", SelectedRoads = "All", SelectedCategories = "All" };
			// A filter with every selection set to "All" keeps all four incidents.
			Assert.Equal(incidents, incidents.ToList().FilterBy(all));
		}
	}
}
