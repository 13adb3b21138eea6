/*
 * Loads incidents page by page from the remote /incidents endpoint into the local SQLite table. It
 * also resolves each incident's category, state and street names to objects from the three lookup
 * stores. GetItemsAsync with forceRefresh restarts paging at page 1, while GetMoreItemsAsync
 * fetches the next page and appends it to the in-memory items. Both read back only the rows
 * stamped with the latest requestedAt and map them through MapIncidentsAsync. The paging counters
 * totalItems, loadedItems and nextPage are reset only by a forced refresh.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Linq;

namespace PellaRel
{
	public class IncidentStore : MySyncStore<Incident>, IPaginatedStore<Incident>
	{
		readonly IStore<Category> categoryStore;
		readonly IStore<Road> roadStore;
		readonly IStore<State> stateStore;

		/// <summary>
		/// True while the server reported a positive total and fewer items have been loaded; with a
		/// total of 45 and pages of 20, it is true after 20 and 40 are loaded and false after 45.
		/// </summary>
		public bool MoreItemsAvailable
		{
			get
			{
				return totalItems > 0 && loadedItems < totalItems && items.Count != totalItems;
			}
		}

		/// <summary>
		/// Timestamp of the most recent pull; every row written by that pull carries it, which is
		/// how the read-back queries pick out just the newly fetched page.
		/// </summary>
		DateTime requestedAt;
		int totalItems = 0;
		int loadedItems = 0;
		int nextPage = 1;
		bool initialized;

		IEnumerable<Category> _categories;
		IEnumerable<Road> _roads;
		IEnumerable<State> _states;

		/// <summary>
		/// The three lookup stores must already be registered with DependencyService when this
		/// constructor runs.
		/// </summary>
		public IncidentStore()
		{
			categoryStore = DependencyService.Get<IStore<Category>>();
			roadStore = DependencyService.Get<IStore<Road>>();
			stateStore = DependencyService.Get<IStore<State>>();
		}

		public override async Task PullLatestAsync()
		{
			requestedAt = DateTime.UtcNow;

			// Commas are replaced by dots so that coordinates keep a dot decimal separator under
			// cultures that format numbers with a comma.
			var uri = this.SyncedRequest("/incidents", requestedAt, new Dictionary<string, string>
				{
					{ "filter", MySettings.Current.CurrentFilter },
					{ "latitude", MyHelper.CurrentPosition.Latitude.ToString().Replace(',','.') },
					{ "longitude", MyHelper.CurrentPosition.Longitude.ToString().Replace(',','.') },
					{ "page", nextPage.ToString() },
				});

			var response = await Api.Client.GetAsync(uri);
			if (response.IsSuccessStatusCode)
			{
				var result = await response.Content.ReadAsStringAsync();
				var obj = JsonConvert.DeserializeObject<PaginatedCollectionResponse<Incident>>(result);

				totalItems = obj.Meta.Pagination.Total;
				var list = obj.Data;
				// Pulled rows are stamped and marked clean, and InsertOrReplace overwrites any
				// local copy with the same key.
				foreach (var entity in list)
				{
					entity.RequestedAt = requestedAt;
					entity.IsDirty = false;
					Database.Connection.InsertOrReplace(entity);
				}

				// nextPage advances only when the server reports a further page.
				if (obj.Meta.Pagination.HasNextPage)
				{
					nextPage += 1;
				}
				loadedItems += list.Count;
			}

			// Runs whether or not the request succeeded: rows that are soft-deleted, already clean
			// and past ExpiresAt are purged.
			var expired = Database.Connection.Table<Incident>().Where(arg => arg.IsDeleted == true && !arg.IsDirty && arg.ExpiresAt <= DateTime.UtcNow);
			foreach (var item in expired)
			{
				Database.Connection.Delete(item);
			}
		}

		public override async Task<IEnumerable<Incident>> GetItemsAsync(bool forceRefresh = false)
		{
			await Init().ConfigureAwait(false);

			if (forceRefresh)
			{
				totalItems = 0;
				loadedItems = 0;
				nextPage = 1;
				items = new List<Incident>();
				await PullLatestAsync();
			}

			// A forced refresh reads only the page just pulled; otherwise the whole table from the
			// database base store is returned and mapped.
			var tempList = forceRefresh
				? Database.Connection.Table<Incident>().Where(arg => arg.RequestedAt == requestedAt).ToList()
				: (await base.GetItemsAsync(false)).ToList();
			var mapped = await MapIncidentsAsync(tempList);

			items = mapped.ToList();
			return items;
		}

		public async override Task Init()
		{
			// The flag limits the table creation in the base Init chain to one run per instance.
			if (initialized) return;

			await base.Init();
			initialized = true;
		}
			
		public async Task<IEnumerable<Incident>> GetMoreItemsAsync()
		{
			await Init().ConfigureAwait(false);

			// Returns null, not an empty sequence, when no further page is available.
			if (MoreItemsAvailable)
			{
				await PullLatestAsync();

				var list = Database.Connection.Table<Incident>()
					.Where(arg => arg.RequestedAt == requestedAt)
					.AsEnumerable();

				// map Name to Object for all incidents
				var newList = await MapIncidentsAsync(list.ToList());
				items.AddRange(newList);

				return newList;
			}
			return null;
		}

		/// <summary>
		/// Mutates the given incidents in place and returns the same list. Each incident starts
		/// with the Default category, state and road, then takes the first lookup entry whose Name
		/// equals its matching string field.
		/// </summary>
		async Task<List<Incident>> MapIncidentsAsync(List<Incident> list)
		{
			// prepare lazy loading of further properties
			await PrepareMappingAsync();
	
			// remap name to object
			foreach (var item in list)
			{
				// default values
				item.Category = Category.Default;
				item.State = State.Default;
				item.Street = Road.Default;

				var currentCategory = _categories.Where(arg => arg.Name == item.CategoryString);
				var currentState = _states.Where(arg => arg.Name == item.StateString);
				var currentRoad = _roads.Where(arg => arg.Name == item.StreetString);

				if (currentCategory.Count() > 0)
				{
					item.Category = currentCategory.First();
				}
					
				if (currentState.Count() > 0)
				{
					item.State = currentState.First();
				}

				if (currentRoad.Count() > 0)
				{
					item.Street = currentRoad.First();
				}
			}

			return list;
		}

		/// <summary>
		/// Reloads all three lookup lists on every mapping call.
		/// </summary>
		async Task PrepareMappingAsync()
		{
			// load mapping lists
			_categories = await categoryStore.GetItemsAsync(false);
			_roads = await roadStore.GetItemsAsync(false);
			_states = await stateStore.GetItemsAsync(false);
		}
	}
}
