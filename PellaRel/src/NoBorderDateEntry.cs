/*
 * Declares a subclass of NoBorderEntry that adds no members of its own.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class NoBorderDateEntry : NoBorderEntry
	{
	}
}
