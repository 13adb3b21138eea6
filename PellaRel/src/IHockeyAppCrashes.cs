/*
 * Declares a single opt-out switch; calling OptOut() with no argument passes true.
 */
namespace PellaRel
{
	public interface IHockeyAppCrashes
	{
		void OptOut(bool optout = true);
	}
}
