/*
 * Stand-in for GeoJSON.Net's Position: a point given by latitude and longitude.
 */
namespace GeoJSON.Net.Geometry
{
	public class Position
	{
		public Position(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}
}
