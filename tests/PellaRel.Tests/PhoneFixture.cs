using System;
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
	public class PhoneFixture : IDisposable
	{
		public Phone Phone { get; }

		public PhoneFixture()
		{
			var home = Path.Combine(Path.GetTempPath(), "pellarel-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("HOME", home);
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

		public bool HasLine(string text)
		{
			lock (Screen.Lines)
				return Screen.Lines.Any(l => l.Contains(text));
		}

		public void Dispose() => Phone.Stop();
	}

	[CollectionDefinition("Phone")]
	public class PhoneCollection : ICollectionFixture<PhoneFixture>
	{
	}
}
