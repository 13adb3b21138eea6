/*
 * Loads the filters marked as favourite or initial and counts the incidents and roadworks that
 * match each one. It then publishes them in display order for the favourites screen. LoadCommand
 * and direct callers both use LoadFiltersAsync, which checks IsBusy so that a second load started
 * during a running one is dropped. FavoritesFound and NoFavoritesFound are always set as
 * opposites, for bindings that need either form.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using Xamarin.Forms;
using PellaRel.Resx;

namespace PellaRel
{
    public class FavoritesViewModel : MyViewModel
    {
        /// <summary>
        /// Holds the filters in store order while their counts are filled in. FiltersSorted then
        /// holds the same Filter objects in display order.
        /// </summary>
        public ObservableRangeCollection<Filter> Filters { get; } = new ObservableRangeCollection<Filter>();
        public ObservableRangeCollection<Filter> FiltersSorted { get; } = new ObservableRangeCollection<Filter>();

        bool noFavoritesFound;
        bool favoritesFound = true;

        public bool NoFavoritesFound
        {
            get { return noFavoritesFound; }
            set
            {
                // SetProperty returns false when the value does not change, so the two mirrored
                // setters stop after one round instead of calling each other forever.
                if (SetProperty(ref noFavoritesFound, value))
                    FavoritesFound = !noFavoritesFound;
            }
        }

        public bool FavoritesFound
        {
            get { return favoritesFound; }
            set
            {
                if (SetProperty(ref favoritesFound, value))
                    NoFavoritesFound = !favoritesFound;
            }
        }

        ICommand loadCommand;
        public ICommand LoadCommand =>
            loadCommand ?? (loadCommand = new Command(async () => await LoadFiltersAsync()));
        
        public async Task<bool> LoadFiltersAsync()
        {
            // Returns false at once, leaving both lists untouched, while another load is running.
            if (IsBusy)
                return false;

            try {
                IsBusy = true;

                Filters.ReplaceRange(
                    (await StoreManager.FilterStore.GetItemsAsync())
                        .Where(arg =>  arg.IsFavorite || arg.IsInitial));

                var incidents = await StoreManager.IncidentStore.GetItemsAsync();

                foreach (var filter in Filters) {
                    // FilterBy needs an IList, so the incident sequence is copied to a list for
                    // each filter.
                    var incidentsFiltered = incidents
                        .ToList()
                        .FilterBy(filter);
                    filter.IncidentsCount = incidentsFiltered.Count();
                    // Roadworks are the matching incidents whose category string is exactly
                    // "CONSTRUCTION".
                    filter.ConstructionsCount = incidentsFiltered.Count(arg => arg.CategoryString == "CONSTRUCTION");
                }

                // OrderByDescending replaces the name key, but the sort is stable. App-start
                // filters therefore come first, and each group stays in name order.
                FiltersSorted.ReplaceRange(
                    Filters
                    .OrderBy(arg => arg.Name)
                    .OrderByDescending(arg => arg.IsAppStart)
                );
            } catch (Exception ex) {
                App.Logger.TrackException(ex);
            } finally {
                IsBusy = false;
            }

            // Also runs after a caught exception. A list with one filter or none counts as no
            // favourites found.
            if (FiltersSorted.Count() > 1)
                FavoritesFound = true;
            else
                FavoritesFound = false;

            return true;
        }
    }
}
