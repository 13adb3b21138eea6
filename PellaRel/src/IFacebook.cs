/*
 * Declares async login and logout that return bools, plus read-only session state.
 */
using System.Threading.Tasks;

namespace PellaRel
{
	public interface IFacebook
	{
		Task<bool> Login();
		Task<bool> Logout();

		bool IsLoggedIn { get; }
		string AccessToken { get; }
	}
}
