/*
 * Declares one asynchronous sync operation that returns no value.
 */
using System.Threading.Tasks;

namespace PellaRel
{
	public interface IPremiumManager
	{
		Task SyncAsync();
	}
}
