/*
 * Stand-ins for Plugin.Messaging (e-mail), Plugin.Share (browser), Plugin.DeviceInfo and
 * Version.Plugin: they record and print what the app asked for and never leave the machine.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.DeviceInfo.Abstractions;
using Plugin.Share.Abstractions;

namespace Plugin.Messaging
{
	public class EmailMessenger
	{
		public bool CanSendEmail => true;

		/// <summary>
		/// The e-mails composed so far: recipient, subject and message.
		/// </summary>
		public List<string[]> Sent { get; } = new List<string[]>();

		public void SendEmail(string to, string subject, string message)
		{
			Sent.Add(new[] { to, subject, message });
			Console.WriteLine($"[email] to {to}: {subject}\n{message}");
		}
	}

	public class Messaging
	{
		public EmailMessenger EmailMessenger { get; } = new EmailMessenger();
	}

	public static class CrossMessaging
	{
		static Messaging current;
		public static Messaging Current => current ?? (current = new Messaging());
	}
}

namespace Plugin.Share.Abstractions
{
	public class ShareColor
	{
		public int A { get; set; }
		public int R { get; set; }
		public int G { get; set; }
		public int B { get; set; }
	}

	public class BrowserOptions
	{
		public bool UseSafariReaderMode { get; set; }
		public bool UseSafariWebViewController { get; set; }
		public bool ChromeShowTitle { get; set; }
		public ShareColor ChromeToolbarColor { get; set; }
	}
}

namespace Plugin.Share
{
	public class Share
	{
		/// <summary>
		/// The addresses opened in the browser so far.
		/// </summary>
		public List<string> Opened { get; } = new List<string>();

		public Task<bool> OpenBrowser(string url, BrowserOptions options = null)
		{
			Opened.Add(url);
			Console.WriteLine($"[browser] {url}");
			return Task.FromResult(true);
		}
	}

	public static class CrossShare
	{
		static Share current;
		public static Share Current => current ?? (current = new Share());
	}
}

namespace Plugin.DeviceInfo.Abstractions
{
	public enum Platform
	{
		Android,
		iOS,
		WindowsPhone,
		Windows,
		Unknown
	}
}

namespace Plugin.DeviceInfo
{
	public class DeviceInfo
	{
		/// <summary>
		/// The host machine's name and OS version take the place of the device model and the
		/// Android release that Plugin.DeviceInfo reads from the device.
		/// </summary>
		public string Model => Environment.MachineName;
		public Platform Platform => Platform.Android;
		public string Version => Environment.OSVersion.Version.ToString();
	}

	public static class CrossDeviceInfo
	{
		static DeviceInfo current;
		public static DeviceInfo Current => current ?? (current = new DeviceInfo());
	}
}

namespace Version.Plugin
{
	public class VersionImplementation
	{
		/// <summary>
		/// The running assembly's version, where Version.Plugin on Android gives the app package's
		/// version name.
		/// </summary>
		public string Version => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
	}

	public static class CrossVersion
	{
		static VersionImplementation current;
		public static VersionImplementation Current => current ?? (current = new VersionImplementation());
	}
}
