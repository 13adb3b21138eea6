/*
 * Declares a settable token alongside separate login-expired and logout callbacks.
 */
namespace PellaRel
{
	public interface IAuthentication
	{
		string Token { get; set; }

		void LoginExpired();

		void Logout(bool callHome);
	}
}
