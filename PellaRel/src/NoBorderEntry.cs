/*
 * An Entry subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class NoBorderEntry : Entry
	{
	}
}
