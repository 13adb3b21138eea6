/*
 * Base store that keeps items in a protected in-memory list and makes sure the shared
 * IStoreManager is resolved and initialized before list operations. Subclasses override Init to
 * fill this list or to move storage elsewhere.
 */
using System;
using System.Threading.Tasks;
using Xamarin;
using Xamarin.Forms;
using JSON = Newtonsoft.Json.JsonConvert;
using System.Collections.Generic;
using System.Linq;
using Permissions = Plugin.Permissions;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace PellaRel
{
	public abstract class MyStore<T> : IStore<T> where T : MyModel, new()
	{
		IStoreManager storeManager = null;

		/// <summary>
		/// Shared with subclasses, which fill, replace or append to it.
		/// </summary>
		protected List<T> items = new List<T>();

		public virtual async Task<T> GetItemAsync(string id)
		{
			await Init().ConfigureAwait(false);
			// Yields null when no item has the given id.
			return items.Find(obj => obj.Id == id);
		}

		public virtual async Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false)
		{
			await Init().ConfigureAwait(false);
			return items;
		}

		public virtual bool IsInitialized
		{
			get;
		}

		/// <summary>
		/// The manager is resolved once per store and initialized only while it reports that it is
		/// not initialized.
		/// </summary>
		public virtual async Task Init()
		{
			if (storeManager == null)
			{
				storeManager = DependencyService.Get<IStoreManager>();
			}

			if (!storeManager.IsInitialized)
			{
				await storeManager.Init().ConfigureAwait(false);
			}
		}

		public virtual async Task ResetAsync()
		{
			items.Clear();
		}

		public virtual async Task<bool> InsertAsync(T item)
		{
			await Init().ConfigureAwait(false);

			items.Add(item);

			return true;
		}

		public virtual async Task<bool> RemoveAsync(T item)
		{
			await Init().ConfigureAwait(false);

			items.Remove(item);

			return true;
		}

		public virtual async Task<bool> SyncAsync()
		{
			await Init().ConfigureAwait(false);

			return true;
		}

		public virtual async Task<bool> UpdateAsync(T item)
		{
			await Init().ConfigureAwait(false);

			// Matching uses the item's equality; an item not found leaves the list unchanged and
			// true is still returned.
			if (items.Contains(item))
			{
				int i = items.IndexOf(item);
				items[i] = item;
			}

			return true;
		}
	}
}
