/*
 * Holds the states, roads, categories and saved filters behind the filter pages, loading them from
 * StoreManager stores. Check marks live on the items themselves, and the Available, Selected and
 * Selected...String properties are recomputed on every read. Highways and other roads are narrowed
 * to those belonging to the selected states unless all states are checked. GetOptionsAsync reloads
 * the option lists and, when forced, applies the stored CurrentFilter; PersistsFilterAsync builds
 * a Filter from the current selection and inserts it when its name differs from CurrentFilter.
 */
using System.Linq;
using System.Windows.Input;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmHelpers;
using Xamarin.Forms;

namespace PellaRel
{
	public class FilterViewModel : MyViewModel
	{
		public ObservableRangeCollection<Filter> Filters {
			get;
		} = new ObservableRangeCollection<Filter> ();

		public ObservableRangeCollection<Filter> FiltersSorted {
			get;
		} = new ObservableRangeCollection<Filter> ();

		public ObservableRangeCollection<State> States {
			get;
		} = new ObservableRangeCollection<State> ();

		public ObservableRangeCollection<Road> Roads {
			get;
		} = new ObservableRangeCollection<Road> ();

		public ObservableRangeCollection<Category> Categories {
			get;
		} = new ObservableRangeCollection<Category> ();

		public List<State> AvailableStates {
			get {
				return States.ToList();
			}
		}

		/// <summary>
		/// All highways when every state is checked; otherwise only highways listed under at least
		/// one selected state's Roads, e.g. states A and B selected gives the highways of A or B
		/// that are also in Roads.
		/// </summary>
		public List<Road> AvailableHighways {
			get {
				var available = Roads.Where (arg => arg.Type == RoadType.Highway).ToList ();
				if (!AllStates)
					available = available.Intersect (SelectedStates.SelectMany (arg => arg.Roads).Where (arg => arg.Type == RoadType.Highway).Distinct ()).ToList ();
				return available;
			}
		}

		/// <summary>
		/// Same narrowing as AvailableHighways, applied to every road that is not a highway.
		/// </summary>
		public List<Road> AvailableRoads {
			get {
				var available = Roads.Where (arg => arg.Type != RoadType.Highway).ToList ();
				if (!AllStates)
					available = available.Intersect (SelectedStates.SelectMany (arg => arg.Roads).Where (arg => arg.Type != RoadType.Highway).Distinct ()).ToList ();
				return available;
			}
		}

		public List<Category> AvailableCategories {
			get {
				return Categories.ToList();
			}
		}

		public List<State> SelectedStates {
			get {
				return AvailableStates.Where (arg => arg.IsChecked).ToList ();
			}
		}

		public List<Road> SelectedHighways {
			get {
				return AvailableHighways.Where (arg => arg.IsChecked).ToList ();
			}
		}

		public List<Road> SelectedRoads {
			get {
				return AvailableRoads.Where (arg => arg.IsChecked).ToList ();
			}
		}

		public List<Category> SelectedCategories {
			get {
				return AvailableCategories.Where (arg => arg.IsChecked).ToList ();
			}
		}

		/// <summary>
		/// Returns "All" when no available state is unchecked, otherwise the checked short names
		/// joined by commas, e.g. three of five checked gives "A,B,C". With nothing checked this is
		/// an empty string, while an empty list gives "All" since 0 equals 0.
		/// </summary>
		public string SelectedStatesString {
			get {
				if (AvailableStates.Count != SelectedStates.Count)
					return string.Join (",", SelectedStates.Select (arg => arg.ShortName));
				
				return "All";
			}
		}

		public string SelectedHighwaysString {
			get {
				if (AvailableHighways.Count != SelectedHighways.Count)
					return string.Join (",", SelectedHighways.Select (arg => arg.Name));

				return "All";
			}
		}

		public string SelectedRoadsString {
			get {
				if (AvailableRoads.Count != SelectedRoads.Count)
					return string.Join (",", SelectedRoads.Select (arg => arg.Name));

				return "All";
			}
		}

		public string SelectedCategoriesString {
			get {
				if (AvailableCategories.Count != SelectedCategories.Count)
					return string.Join (",", SelectedCategories.Select (arg => arg.Name));

				return "All";
			}
		}

		public string SelectedCategoriesTranslatedString {
			get {
				if (AvailableCategories.Count != SelectedCategories.Count)
					return string.Join (",", SelectedCategories.Select (arg => arg.DisplayName));

				return "All";
			}
		}

		public async Task<bool> LoadFiltersAsync ()
		{
			// A call while another load or save holds IsBusy returns false without loading; a
			// thrown exception is logged and also yields false.
			if (IsBusy)
				return false;

			try {
				IsBusy = true;

				Filters.ReplaceRange (await StoreManager.FilterStore.GetItemsAsync ());

				// OrderBy is stable, so re-sorting by IsInitial descending puts initial filters
				// first while keeping name order within each group.
				FiltersSorted.ReplaceRange (
					Filters.OrderBy (arg => arg.Name).OrderByDescending (arg => arg.IsInitial)
				);

			} catch (System.Exception ex) {

				App.Logger.TrackException (ex);
				return false;

			} finally {
				IsBusy = false;
			}
			return true;
		}

		/// <summary>
		/// These compare against the literal "All" that the Selected...String properties return
		/// when nothing is unchecked.
		/// </summary>
		public bool AllStates { get { return SelectedStatesString == "All"; } }

		public bool AllHighways { get { return SelectedHighwaysString == "All"; } }

		public bool AllRoads { get { return SelectedRoadsString == "All"; } }

		public bool AllCategories { get { return SelectedCategoriesString == "All"; } }

		public async Task PersistsFilterAsync ()
		{
			if (IsBusy)
				return;

			App.Logger.TrackEvent ("filter");
			IsBusy = true;

			try
			{
				var filter = new Filter {
					States = SelectedStates,
					Highways = SelectedHighways,
					Roads = SelectedRoads,
					Categories = SelectedCategories,
					SelectedCategories = SelectedCategoriesString,
					SelectedRoads = SelectedRoadsString,
					SelectedHighways = SelectedHighwaysString,
					SelectedStates = SelectedStatesString
				};
						
				// The filter is inserted only when its Name differs from CurrentFilter, which then
				// takes that name.
				if (filter.Name != Settings.CurrentFilter)
				{
					await StoreManager.FilterStore.InsertAsync (filter);
					Settings.CurrentFilter = filter.Name;
				}

			}
			catch (System.Exception ex)
			{
				App.Logger.TrackException (ex);
			}
			finally
			{
				IsBusy = false;
			}
		}

		private ICommand optionsCommand;
		public ICommand OptionsCommand =>
			optionsCommand ?? (optionsCommand = new Command<bool> (async (bool force) => {
				await GetOptionsAsync(force);
			}));

		public async Task GetOptionsAsync (bool force = false)
		{
			// The lists are replaced with the stores' current items; when force is false their
			// IsChecked values are left as the stores return them.
			Categories.ReplaceRange (await StoreManager.CategoryStore.GetItemsAsync ());
			Roads.ReplaceRange (await StoreManager.RoadStore.GetItemsAsync ());
			States.ReplaceRange (await StoreManager.StateStore.GetItemsAsync ());

			if (force) {
				var filter = await StoreManager.FilterStore.GetItemAsync (Settings.CurrentFilter);

				// When no stored filter is found under CurrentFilter, the setting is cleared and
				// every option is checked.
				if (filter == null)
				{
					Settings.CurrentFilter = null;
					foreach (var category in Categories)
						category.IsChecked = true;
					foreach (var state in States)
						state.IsChecked = true;
					foreach (var road in Roads)
						road.IsChecked = true;
				}
				else
				{
					// Each item is checked only when the saved filter holds an item with the same
					// Name, so matching is by name, not by reference.
					foreach (var category in Categories)
					{
						category.IsChecked = false;
						if(filter.Categories.Select (arg => arg.Name).Contains (category.Name))
							category.IsChecked = true;
					}
					foreach (var state in States)
					{
						state.IsChecked = false;
						if(filter.States.Select (arg => arg.Name).Contains (state.Name))
							state.IsChecked = true;
					}
					foreach (var highway in Roads.Where(arg => arg.Type == RoadType.Highway))
					{
						highway.IsChecked = false;
						if(filter.Highways.Select (arg => arg.Name).Contains (highway.Name))
							highway.IsChecked = true;
					}
					foreach (var road in Roads.Where(arg => arg.Type != RoadType.Highway))
					{
						road.IsChecked = false;
						if(filter.Roads.Select (arg => arg.Name).Contains (road.Name))
							road.IsChecked = true;
					}
				}
			}
		}

		public async Task ResetFilterAsync () {
			// Favorites are kept; every other saved filter is removed from the store one at a
			// time, and Filters itself is not reloaded here.
			foreach (var filter in Filters.Where (arg => !arg.IsFavorite)) {
				await StoreManager.FilterStore.RemoveAsync (filter);
			}
		}
	}
}
