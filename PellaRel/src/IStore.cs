/*
 * Declares a generic asynchronous store with initialization state, reset, sync, list and per-id
 * reads, and insert, update and remove calls that each return a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PellaRel
{
	public interface IStore<T>
	{
		bool IsInitialized { get; }

		Task Init();

		Task ResetAsync();

		Task<bool> SyncAsync();

		Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
		Task<T> GetItemAsync(string id);

		Task<bool> InsertAsync(T item);
		Task<bool> UpdateAsync(T item);
		Task<bool> RemoveAsync(T item);
	}
}
