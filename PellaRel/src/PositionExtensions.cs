/*
 * Extension methods that give the great-circle distance between two GeoJSON positions, plus a
 * short text form of that distance for display.
 */
using System;
using GeoJSON.Net.Geometry;

namespace PellaRel
{
	public static class PositionExtensions
	{
		/// <summary>
		/// Uses the spherical law of cosines. The arc in degrees times 60 gives nautical miles, and
		/// times 1.1515 gives statute miles. 'K' converts to kilometres, 'N' to nautical miles, and
		/// any other unit letter returns miles.
		/// </summary>
		public static double DistanceTo(this Position pos1, Position pos2, char unit = 'K')
		{
            double lat1 = pos1.Latitude;
            double lon1 = pos1.Longitude;
            double lat2 = pos2.Latitude;
            double lon2 = pos2.Longitude;
            
            double theta = lon1 - lon2;
            double dist = Math.Sin(Deg2Rad(lat1)) * Math.Sin(Deg2Rad(lat2)) + Math.Cos(Deg2Rad(lat1)) * Math.Cos(Deg2Rad(lat2)) * Math.Cos(Deg2Rad(theta));
            dist = Math.Acos(Math.Min(dist, 1));
            dist = Rad2Deg(dist);
            dist = dist * 60 * 1.1515;
			if (unit == 'K') {
				dist *= 1.609344;
			} else if (unit == 'N') {
				dist *= 0.8684;
			}

			return dist;
		}

        /// <summary>
        /// Returns whole kilometres rounded up above 10 km (12.3 gives "13km") and metres rounded
        /// up below 1 km (0.4321 gives "433m"). Between the two it gives one decimal (3.46 gives
        /// "3.5km"), with the current culture's decimal separator.
        /// </summary>
        public static string MetersAway(this Position pos1, Position pos2)
        {
            var distanceInKM = pos1.DistanceTo(pos2);

            if (distanceInKM > 10)
                return $"{Math.Ceiling(distanceInKM)}km";

			if (distanceInKM < 1)
				return $"{Math.Ceiling(distanceInKM * 1000)}m";

			return $"{Math.Round(distanceInKM, 1)}km";
        }

		static double Deg2Rad(double deg)
		{
			return deg * Math.PI / 180.0;
		}

		static double Rad2Deg(double rad)
		{
			return rad / Math.PI * 180.0;
		}
	}
}
