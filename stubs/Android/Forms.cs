/*
 * Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): it does for this
 * app's code what the real platform does, and draws nothing. Forms.Init puts the platform
 * services, the system resources and the exported renderers and dependencies in place;
 * FormsAppCompatActivity loads the app, reaches its lifecycle, shows its pages (Appearing and
 * Disappearing, pushes and modal pushes), creates the registered renderers for their elements and
 * keeps the app's dialogs open until they are answered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public class ExportCellAttribute : HandlerAttribute
	{
		public ExportCellAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}

	public static class Forms
	{
		public static Context Context { get; private set; }
		public static bool IsInitialized { get; private set; }

		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			Device.PlatformServices = new AndroidPlatformServices();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
			IsInitialized = true;
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	/// <summary>
	/// The app's main thread: one loop that runs what is posted to it, in order.
	/// </summary>
	public class MainLoop : SynchronizationContext
	{
		public static new MainLoop Current { get; private set; }

		readonly System.Collections.Concurrent.BlockingCollection<(SendOrPostCallback, object)> queue =
			new System.Collections.Concurrent.BlockingCollection<(SendOrPostCallback, object)>();
		readonly Thread thread;

		public MainLoop()
		{
			Current = this;
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		public bool IsMainThread => Thread.CurrentThread == thread;

		/// <summary>
		/// Errors that reached the loop, as an unhandled exception would on a device.
		/// </summary>
		public List<Exception> Errors { get; } = new List<Exception>();

		void Loop()
		{
			SetSynchronizationContext(this);
			foreach (var (callback, state) in queue.GetConsumingEnumerable())
			{
				try
				{
					callback(state);
				}
				catch (Exception ex)
				{
					lock (Errors)
						Errors.Add(ex);
					Screen.Print($"[error] {ex}");
				}
			}
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			if (!queue.IsAddingCompleted)
				queue.Add((d, state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (IsMainThread)
				d(state);
			else
				Run(() => d(state));
		}

		public override SynchronizationContext CreateCopy() => this;

		/// <summary>
		/// Runs an action on the main thread and waits for it.
		/// </summary>
		public void Run(Action action)
		{
			if (IsMainThread)
			{
				action();
				return;
			}
			var done = new TaskCompletionSource<bool>();
			Post(_ =>
			{
				try { action(); done.SetResult(true); }
				catch (Exception ex) { done.SetException(ex); }
			}, null);
			done.Task.GetAwaiter().GetResult();
		}

		public void Stop() => queue.CompleteAdding();
	}

	class AndroidPlatformServices : IPlatformServices
	{
		public bool IsInvokeRequired => !MainLoop.Current.IsMainThread;

		public string RuntimePlatform => Device.Android;

		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action) => MainLoop.Current.Post(_ => action(), null);

		public Ticker CreateTicker() => new MainLoopTicker();

		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

		public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

		// Android's text sizes in dp.
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Large: return 22;
				default: return 18;
			}
		}

		public Color GetNamedColor(string name) => Color.Default;

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			using (var client = new System.Net.Http.HttpClient())
				return await client.GetStreamAsync(uri, cancellationToken);
		}

		public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

		public void OpenUriAction(Uri uri) => Screen.Print($"[browser] {uri}");

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() =>
			{
				if (callback())
					StartTimer(interval, callback);
			}));
		}

		public void QuitApplication() => MainLoop.Current.Stop();

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
			new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
	}

	/// <summary>
	/// Nothing is drawn, so animations finish at once: each signal tells them to end.
	/// </summary>
	class MainLoopTicker : Ticker
	{
		bool enabled;

		protected override void EnableTimer()
		{
			enabled = true;
			MainLoop.Current.Post(_ => Tick(), null);
		}

		void Tick()
		{
			if (!enabled)
				return;
			SendSignals(int.MaxValue);
			MainLoop.Current.Post(_ => Tick(), null);
		}

		protected override void DisableTimer() => enabled = false;
	}

	/// <summary>
	/// The app's own storage (Forms caches downloaded images there), in its personal folder.
	/// </summary>
	class AppStorage : IIsolatedStorageFile
	{
		static string Full(string path) =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), ".storage", path);

		public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
		public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
		public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
			Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
	}

	class SystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}
}

namespace Xamarin.Forms.Platform.Android
{
	/// <summary>
	/// What the phone shows: each line is printed and kept.
	/// </summary>
	public static class Screen
	{
		public static List<string> Lines { get; } = new List<string>();

		public static void Print(string line)
		{
			lock (Lines)
				Lines.Add(line);
			Console.WriteLine(line);
		}
	}
}
