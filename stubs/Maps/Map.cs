/*
 * Stand-in for Xamarin.Forms.Maps: a plain Forms view that holds its pins and the region shown.
 */
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
	public struct Position
	{
		public Position(double latitude, double longitude)
		{
			// Kept as given, unlike Xamarin.Forms.Maps, which clamps latitude to ±90 and longitude
			// to ±180.
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public struct Distance
	{
		Distance(double meters)
		{
			Meters = meters;
		}

		public double Meters { get; }

		public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
	}

	public class MapSpan
	{
		MapSpan(Position center, Distance radius)
		{
			Center = center;
			Radius = radius;
		}

		public Position Center { get; }
		public Distance Radius { get; }

		public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
	}

	public enum PinType
	{
		Generic,
		Place,
		SavedPin,
		SearchResult
	}

	public class Pin : Element
	{
		public PinType Type { get; set; }
		public string Label { get; set; }
		public Position Position { get; set; }

		public event EventHandler Clicked;

		/// <summary>
		/// Raises Clicked, as a tap on the pin's marker does.
		/// </summary>
		public void SendMarkerClick()
		{
			Clicked?.Invoke(this, EventArgs.Empty);
		}
	}

	public class Map : View
	{
		public bool IsShowingUser { get; set; }

		public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

		public MapSpan VisibleRegion { get; private set; }

		public void MoveToRegion(MapSpan mapSpan)
		{
			// Set at once here; in Xamarin.Forms.Maps the renderer sets it only after the map has
			// moved.
			VisibleRegion = mapSpan;
		}
	}
}
