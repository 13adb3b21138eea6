/*
 * Enumerates road classes; Highway is first, so a default RoadType value is Highway, not Unknown.
 */
namespace PellaRel
{
	public enum RoadType
	{
		Highway,
		Motorway,
		Primary,
		Secondary,
		Tertiary,
		Unknown
	}
}
