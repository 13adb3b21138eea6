/*
 * Holds a settable current user and declares an asynchronous sync.
 */
using System.Threading.Tasks;

namespace PellaRel
{
	public interface IUserManager
	{
		User CurrentUser { get; set; }

		Task SyncAsync();
	}
}
