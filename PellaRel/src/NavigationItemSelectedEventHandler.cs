/*
 * Defines the handler signature for navigation item selection events with typed arguments.
 */
namespace PellaRel
{
	public delegate void NavigationItemSelectedEventHandler(object sender, NavigationItemSelectedEventArgs e);
}
