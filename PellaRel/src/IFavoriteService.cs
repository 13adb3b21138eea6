/*
 * Declares async toggles of a filter's favorite and notification states, each returning a bool.
 */
using System.Threading.Tasks;

namespace PellaRel
{
	public interface IFavoriteService
	{
		Task<bool> ToggleFavorite(Filter filter);

		Task<bool> ToggleNotifications(Filter filter);
	}
}
