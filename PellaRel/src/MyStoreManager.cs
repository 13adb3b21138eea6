using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Linq;

namespace PellaRel
{
	public class MyStoreManager : IStoreManager
	{
		IStore<Category> categoryStore;
		IStore<Filter> filterStore;
		IPaginatedStore<Incident> incidentStore;
		IStore<Road> roadStore;
		IStore<State> stateStore;

		/// <summary>
		/// Gets the category store.
		/// </summary>
		public IStore<Category> CategoryStore
		{
			get
			{
				return categoryStore ?? (categoryStore = DependencyService.Get<IStore<Category>>());
			}
		}

		/// <summary>
		/// Gets the filter store.
		/// </summary>
		public IStore<Filter> FilterStore
		{
			get
			{
				return filterStore ?? (filterStore = DependencyService.Get<IStore<Filter>>());
			}
		}

		/// <summary>
		/// Gets the incident store.
		/// </summary>
		public IPaginatedStore<Incident> IncidentStore
		{
			get
			{
				return incidentStore ?? (incidentStore = DependencyService.Get<IPaginatedStore<Incident>>());
			}
		}

		/// <summary>
		/// Gets the road store.
		/// </summary>
		public IStore<Road> RoadStore
		{
			get
			{
				return roadStore ?? (roadStore = DependencyService.Get<IStore<Road>>());
			}
		}

		/// <summary>
		/// Gets the state store.
		/// </summary>
		public IStore<State> StateStore
		{
			get
			{
				return stateStore ?? (stateStore = DependencyService.Get<IStore<State>>());
			}
		}

		/// <summary>
		/// Gets whether the stores are initialized.
		/// </summary>
		public bool IsInitialized
		{
			get { return initialized; }
		}
		bool initialized = false;

		/// <summary>
		/// Initializes all stores.
		/// </summary>
		public async Task Init()
		{
			// Already setup
			if (initialized)
			{
				return;
			}
			initialized = true;

			Task.WaitAll(new List<Task>
			{
				CategoryStore.Init(),
				StateStore.Init(),
				RoadStore.Init(),
				FilterStore.Init(),
				IncidentStore.Init()
			}.ToArray());
		}

		/// <summary>
		/// Sync all.
		/// </summary>
		public async Task<bool> SyncAsync(bool userSpecific = false)
		{
			// Make sure we are initialized.
			if (!initialized)
			{
				await Init();
			}

			var tasks = new List<Task<bool>>();

			tasks.Add(IncidentStore.SyncAsync());

			if (userSpecific)
			{
				tasks.Add(FilterStore.SyncAsync());
			}

			MySettings.Current.LastSync = DateTime.UtcNow;

			var results = await Task.WhenAll(tasks);
			return results.All(x => x);
		}
	}
}
