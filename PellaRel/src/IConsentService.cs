/*
 * Declares asynchronous consent checking and recording consent for a named document.
 */
using System.Threading.Tasks;

namespace PellaRel
{
	public interface IConsentService
	{
		Task CheckConsentsAsync();
		Task GiveConsentAsync(string document);
	}
}
