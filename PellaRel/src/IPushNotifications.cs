/*
 * Declares synchronous register and unregister calls with their status, plus async device
 * registration that returns a bool.
 */
using System.Threading.Tasks;

namespace PellaRel
{
	public interface IPushNotifications
	{
		void Register();
		void Unregister();

		bool IsRegistered { get; }

		Task<bool> RegisterDevice();
		Task<bool> UnregisterDevice();
	}
}
