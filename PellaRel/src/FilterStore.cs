using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PellaRel
{
    /// <summary>
    /// Manages filters.
    /// </summary>
    public class FilterStore : MySyncStore<Filter>
    {
        #region private members

        private IStore<Category> categoryStore;
        private IStore<Road> roadStore;
        private IStore<State> stateStore;
        private bool initialized;

        #endregion

        #region public members

        /// <summary>
        /// Initializes a new instance of the <see cref="PellaRel.FilterStore"/> class.
        /// </summary>
        public FilterStore()
        {
            this.categoryStore = Xamarin.Forms.DependencyService.Get<IStore<Category>>(Xamarin.Forms.DependencyFetchTarget.GlobalInstance);
            this.roadStore = Xamarin.Forms.DependencyService.Get<IStore<Road>>(Xamarin.Forms.DependencyFetchTarget.GlobalInstance);
            this.stateStore = Xamarin.Forms.DependencyService.Get<IStore<State>>(Xamarin.Forms.DependencyFetchTarget.GlobalInstance);
        }

        /// <summary>
        /// Asynchronous pull data.
        /// </summary>
        /// <returns>The latest async.</returns>
        public override async Task PullLatestAsync()
        {
            // get local filters
            var localFilters = Database.Connection.Table<Filter>().Where(arg => arg.IsDeleted && !arg.IsDirty);

            DateTime syncDate = DateTime.UtcNow;

            var uri = this.SyncedRequest("/filters", syncDate);

            var rawResponse = await Api.Client.GetAuthorizedAsync(uri).ConfigureAwait(false);
            if (rawResponse.IsSuccessStatusCode)
            {
                string rawData = await rawResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                CollectionResponse<Filter> allItems = JsonConvert.DeserializeObject<CollectionResponse<Filter>>(rawData);
                foreach (Filter item in allItems.Data)
                {
                    item.IsFavorite = true;
                    item.IsDirty = false;
                    Database.Connection.InsertOrReplace(item);
                }
            }

            // delete from the local database if some filters were deleted on the server
            foreach (Filter item in localFilters)
            {
                Database.Connection.Delete(item);
            }
        }

        /// <summary>
        /// Asynchronous send local changes to the server.
        /// </summary>
        /// <returns></returns>
        public override async Task PushLatestAsync()
        {
            DateTime syncDate = DateTime.UtcNow;

            // get all local modified filter
            List<Filter> dirtyFilters = Database.Connection.Table<Filter>().Where(arg => arg.IsDirty).ToList();
            foreach (Filter item in dirtyFilters)
            {
                bool isDeleted = false;
                if (!item.IsFavorite && !item.IsDeleted)
                {
                    item.IsDeleted = true;
                    isDeleted = true;
                }

                var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(item), System.Text.Encoding.UTF8, "application/json");

                var uri = this.SyncedRequest("/filters", syncDate);

                var response = await Api.Client.PostAuthorizedAsync(uri, content).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    item.IsDirty = false;
                }

                if (isDeleted)
                {
                    item.IsDeleted = false;
                }
            }

            Database.Connection.UpdateAll(dirtyFilters, true);
        }

        /// <summary>
        /// Get a specifict filter by name.
        /// </summary>
        /// <param name="filterName">Filter name</param>
        /// <returns>Filter</returns>
        public async override Task<Filter> GetItemAsync(string filterName)
        {
            await GetItemsAsync(false).ConfigureAwait(false);
            var filters = items.Where(arg => arg.Name == filterName);
            if (filters.Count() > 0)
            {
                return filters.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get all filter.
        /// </summary>
        /// <returns>Filters</returns>
        /// <param name="forceRefresh">Refresh again or not from the server</param>
        public async override Task<IEnumerable<Filter>> GetItemsAsync(bool forceRefresh = false)
        {
            await Init().ConfigureAwait(false);

            if (forceRefresh)
            {
                await PullLatestAsync();
            }

            // categories, highways, roads and states for mapping
            var categories = (await this.categoryStore.GetItemsAsync(false)).ToList();
            var highways = (await this.roadStore.GetItemsAsync(false)).Where(arg => arg.Type == RoadType.Highway).ToList();
            var roads = (await this.roadStore.GetItemsAsync(false)).Where(arg => arg.Type != RoadType.Highway).ToList();
            var states = (await this.stateStore.GetItemsAsync(false)).ToList();

            items = (await base.GetItemsAsync(false)).Where(arg => arg.IsDeleted == false).ToList();

            // map data
            foreach (var item in items)
            {
                // categories
                item.Categories = categories;
                if (!item.AllCategories)
                {
                    var selectedCategories = item.SelectedCategories.Split(',');
                    item.Categories = item.Categories.Where(arg => selectedCategories.Contains(arg.Name)).ToList();
                }

                // highways
                item.Highways = highways;
                if (!item.AllHighways)
                {
                    var selectedHighways = item.SelectedHighways.Split(',');
                    item.Highways = item.Highways.Where(arg => selectedHighways.Contains(arg.Name)).ToList();
                }

                // roads
                item.Roads = roads;
                if (!item.AllRoads)
                {
                    var selectedRoads = item.SelectedRoads.Split(',');
                    item.Roads = item.Roads.Where(arg => selectedRoads.Contains(arg.Name)).ToList();
                }

                // states
                item.States = states;
                if (!item.AllStates)
                {
                    var selectedStates = item.SelectedStates.Split(',');
                    item.States = item.States.Where(arg => selectedStates.Contains(arg.ShortName)).ToList();
                }
            }

            return items;
        }

        /// <summary>
        /// Init and add default filter to current filters.
        /// </summary>
        /// <returns>Task</returns>
        public async override Task Init()
        {
            if (initialized)
            {
                return;
            }

            await base.Init();

            initialized = true;

            // add default filter
            var filter = new Filter()
            {
                IsFavorite = true,
                SelectedStates = "All",
                SelectedHighways = "All",
                SelectedRoads = "All",
                SelectedCategories = "All",
            };
            Database.Connection.InsertOrReplace(filter);
        }

        /// <summary>
        /// Insert a new filter to the local database.
        /// Check if filter with this name already exists and update it in that case.
        /// </summary>
        /// <param name="item">Filter to be saved</param>
        /// <returns>true if successfully save, false otherwise</returns>
        public override Task<bool> InsertAsync(Filter item)
        {
            if (item.IsInitial)
            {
                return Task.FromResult(true);
            }

            if (items.Exists(obj => obj.Name == item.Name))
            {
                return base.UpdateAsync(items.Find(obj => obj.Name == item.Name));
            }

            return base.InsertAsync(item);
        }

        /// <summary>
        /// Update an existing filter, check if it is the initial filter.
        /// </summary>
        /// <param name="item">Filter item.</param>
        /// <returns>true if successfully worked, false otherwise</returns>
        public override Task<bool> UpdateAsync(Filter item)
        {
            if (item.IsInitial)
            {
                return Task.FromResult(true);
            }

            return base.UpdateAsync(item);
        }

        /// <summary>
        /// Deletes a filter item unless it is the initial filter.
        /// </summary>
        /// <param name="item">Filter item</param>
        /// <returns>true if successfully worked, false otherwise</returns>
        public override Task<bool> RemoveAsync(Filter item)
        {
            if (item.IsInitial)
            {
                return Task.FromResult(true);
            }

            return base.RemoveAsync(item);
        }
        #endregion
    }
}
