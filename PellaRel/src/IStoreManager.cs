/*
 * Groups one store per entity type, where only the incident store is paginated, behind one
 * initialization state and a sync call taking a user-specific flag.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace PellaRel
{
	public interface IStoreManager
	{
		IStore<Category> CategoryStore { get; }
		IStore<Filter> FilterStore { get; }
		IPaginatedStore<Incident> IncidentStore { get; }
		IStore<Road> RoadStore { get; }
		IStore<State> StateStore { get; }

		bool IsInitialized { get; }

		Task Init();

		Task<bool> SyncAsync(bool userSpecific);
	}
}
