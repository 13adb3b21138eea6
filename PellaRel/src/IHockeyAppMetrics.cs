/*
 * Exposes one opt-out switch whose boolean argument is true when omitted.
 */
namespace PellaRel
{
	public interface IHockeyAppMetrics
	{
		void OptOut(bool optout = true);
	}
}
