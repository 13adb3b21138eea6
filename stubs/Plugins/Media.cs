/*
 * Stand-in for Plugin.Media: the camera and the gallery hand back a blank placeholder image file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
	public enum PhotoSize
	{
		Small,
		Medium,
		Large,
		Full,
		Custom,
		MaxWidthHeight
	}

	public class PickMediaOptions
	{
		public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
	}

	public class StoreCameraMediaOptions
	{
		public int? MaxWidthHeight { get; set; }
		public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
	}

	public class MediaFile : IDisposable
	{
		public MediaFile(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public Stream GetStream() => File.OpenRead(Path);

		public void Dispose()
		{
		}
	}
}

namespace Plugin.Media
{
	public class Media
	{
		// A 1x1 white PNG.
		static readonly byte[] BlankImage = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

		public bool IsPickPhotoSupported => true;
		public bool IsTakePhotoSupported => true;

		/// <summary>
		/// Options are ignored, so the image is never resized by PhotoSize as Plugin.Media does,
		/// and the user never cancels, which there yields null.
		/// </summary>
		public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(NewImage("picked"));

		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(NewImage("taken"));

		static MediaFile NewImage(string kind)
		{
			var path = Path.Combine(Path.GetTempPath(), $"pellarel-{kind}-{Guid.NewGuid():N}.png");
			File.WriteAllBytes(path, BlankImage);
			Console.WriteLine($"[media] photo {kind}: {path}");
			return new MediaFile(path);
		}
	}

	public static class CrossMedia
	{
		static Media current;
		public static Media Current => current ?? (current = new Media());
	}
}
