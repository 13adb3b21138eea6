using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PellaRel.Device;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace PellaRel.Tests
{
	/// <summary>
	/// One fresh install of the app, started on the phone stand-in as the README starts it; the
	/// tests of the collection share it, one after another.
	/// </summary>
	public partial class PhoneFixture : IDisposable
	{
		public Phone Phone { get; private set; }
		public Process ServerProcess { get; }
		public string ServerUrl { get; }

		public PhoneFixture()
		{
			var home = Path.Combine(Path.GetTempPath(), "pellarel-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("HOME", home);

			// The web API stand-in, as the README starts it, from this build's output.
			var port = 20000 + Environment.ProcessId % 20000;
			ServerUrl = $"http://127.0.0.1:{port}/";
			var bin = new DirectoryInfo(AppContext.BaseDirectory);
			var root = bin;
			while (!File.Exists(Path.Combine(root.FullName, "PellaRel.slnx")))
				root = root.Parent;
			var server = Path.Combine(root.FullName, "stubs", "Server", "bin", bin.Parent.Name, bin.Name, "PellaRel.Server.dll");
			ServerProcess = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" {port} --token-lifetime 4") { RedirectStandardOutput = true });
			Assert.Contains("web API stand-in", ServerProcess.StandardOutput.ReadLine());
			Environment.SetEnvironmentVariable("PELLAREL_API_URL", ServerUrl);

			Phone = Phone.Start();
		}

		/// <summary>
		/// The user leaves the app and Android ends it; then the user starts it again.
		/// </summary>
		public void Restart()
		{
			Phone.Pause();
			Phone.Stop();
			Phone = Phone.Start();
		}

		/// <summary>
		/// Waits until the phone has shown a line that contains the text.
		/// </summary>
		public void WaitForLine(string text, int seconds = 10)
		{
			var until = DateTime.UtcNow.AddSeconds(seconds);
			while (!HasLine(text))
			{
				Assert.True(DateTime.UtcNow < until, $"The phone did not show \"{text}\"");
				Thread.Sleep(50);
			}
		}

		/// <summary>
		/// How many lines the phone has shown that start with the text.
		/// </summary>
		public int CountLines(string text)
		{
			lock (Xamarin.Forms.Platform.Android.Screen.Lines)
				return Xamarin.Forms.Platform.Android.Screen.Lines.Count(l => l.StartsWith(text));
		}

		public bool HasLine(string text)
		{
			lock (Screen.Lines)
				return Screen.Lines.Any(l => l.Contains(text));
		}

		public void Dispose()
		{
			Phone.Stop();
			ServerProcess.Kill();
		}
	}

	[CollectionDefinition("Phone")]
	public class PhoneCollection : ICollectionFixture<PhoneFixture>
	{
	}
}
