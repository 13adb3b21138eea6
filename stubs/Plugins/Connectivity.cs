/*
 * Stand-in for Plugin.Connectivity: reports the machine's real network state, which the device's
 * airplane mode cuts.
 */
using System;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
	public class ConnectivityChangedEventArgs : EventArgs
	{
		public bool IsConnected { get; set; }
	}

	public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);
}

namespace Plugin.Connectivity
{
	public class Connectivity
	{
		bool airplaneMode;

		public bool IsConnected => !airplaneMode && NetworkInterface.GetIsNetworkAvailable();

		/// <summary>
		/// The device's airplane mode, as the user switches it: it cuts the connection.
		/// </summary>
		public bool AirplaneMode
		{
			get { return airplaneMode; }
			set
			{
				airplaneMode = value;
				ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });
			}
		}

		public event ConnectivityChangedEventHandler ConnectivityChanged;

		internal Connectivity()
		{
			NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
				ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = e.IsAvailable });
		}
	}

	public static class CrossConnectivity
	{
		static Connectivity current;
		public static Connectivity Current => current ?? (current = new Connectivity());
	}
}
