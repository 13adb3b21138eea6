/*
 * Stand-in for Plugin.Geolocator: the device's position is the setting PELLAREL_DEVICE_LOCATION
 * ("lat,lon"); none when it is unset.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
	public class Position
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public class PositionEventArgs : EventArgs
	{
		public PositionEventArgs(Position position)
		{
			Position = position;
		}

		public Position Position { get; }
	}
}

namespace Plugin.Geolocator
{
	public class Geolocator
	{
		public bool IsListening { get; private set; }

		public event EventHandler<PositionEventArgs> PositionChanged;

		/// <summary>
		/// The device's position, or null when the device has none.
		/// </summary>
		public static Position DevicePosition
		{
			get
			{
				var parts = Environment.GetEnvironmentVariable("PELLAREL_DEVICE_LOCATION")?.Split(',');
				if (parts == null || parts.Length != 2)
					return null;
				return new Position
				{
					Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
					Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
				};
			}
		}

		public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false)
		{
			IsListening = true;
			// The first fix arrives once the listener is attached, as on a device.
			Task.Delay(10).ContinueWith(_ => ReportPosition());
			return Task.FromResult(true);
		}

		/// <summary>
		/// Reports the device's position to the listeners, as a location update does.
		/// </summary>
		public void ReportPosition()
		{
			var position = DevicePosition;
			if (IsListening && position != null)
				PositionChanged?.Invoke(this, new PositionEventArgs(position));
		}

		public Task<bool> StopListeningAsync()
		{
			IsListening = false;
			return Task.FromResult(true);
		}
	}

	public static class CrossGeolocator
	{
		static Geolocator current;
		public static Geolocator Current => current ?? (current = new Geolocator());
	}
}
