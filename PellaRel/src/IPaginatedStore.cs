/*
 * Extends IStore with paging through a more-items flag and an async call fetching the next batch.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PellaRel
{
	public interface IPaginatedStore<T> : IStore<T>
	{
		bool MoreItemsAvailable { get; }

		Task<IEnumerable<T>> GetMoreItemsAsync();
	}
}
