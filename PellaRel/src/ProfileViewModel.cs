/*
 * Backs the profile page: the constructor reads a JSON array of car names from an embedded
 * resource into a list that FindCars filters with a regex built from the query. Loading and saving
 * share the IsBusy guard, and saving posts the serialized CurrentUser and reports success by
 * status code. Take and pick start an avatar upload without waiting for it and hand back an image
 * for display.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Reflection;

using PellaRel.Resx;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Newtonsoft.Json;

namespace PellaRel
{
	public class ProfileViewModel : MyViewModel
	{
		ICommand loadCommand;

	    public System.Collections.IEnumerable Genders { get { return User.Genders; } }

        private IList<String> _cars = new List<String>();

        public ProfileViewModel()
	    {
            // The resource is read from the assembly containing RoadStore.
            var assembly = typeof(RoadStore).GetTypeInfo().Assembly;
            Stream stream = assembly.GetManifestResourceStream("PellaRel.cars.json");
            string text = "";
            using (var reader = new System.IO.StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }
            var cars = JsonConvert.DeserializeObject<String[]>(text);
            foreach (var car in cars)
            {
                _cars.Add(car);
            }
	    }

		public ICommand LoadCommand { get { return loadCommand ?? (loadCommand = new Command (async () => await LoadUserAsync ())); } }

		public async Task LoadUserAsync()
		{
			if (IsBusy)
				return;

			try
			{
				IsBusy = true;

                await SyncAsync();

			}
			catch (Exception ex)
			{
				App.Logger.TrackException(ex);
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// True only on a success status; being busy, an error status or a logged exception all
		/// give false.
		/// </summary>
		public async Task<bool> SaveAsync()
		{
			if (IsBusy)
				return false;

			try
			{
				IsBusy = true;

                var payload = new StringContent(JsonConvert.SerializeObject(CurrentUser), Encoding.UTF8, "application/json");

                var response = await Api.Client.PostAuthorizedAsync("/users", payload);
                return response.IsSuccessStatusCode;

			}
			catch (Exception ex)
			{
				App.Logger.TrackException(ex);
			}
			finally
			{
				IsBusy = false;
			}

			return false;
		}

        /// <summary>
        /// Query words, split on whitespace and escaped, are joined by "(.*)", so "fi  st" becomes
        /// "fi(.*)st" and matches names with "fi" followed later by "st". Each name is tested in
        /// its searchable form and again with whitespace removed, so a query typed without spaces
        /// can match a spaced name. Results sort case-insensitively.
        /// </summary>
        public List<string> FindCars(string searchText)
        {
            var replacedText = string.Join("(.*)", Regex.Split(searchText, @"\s+").Select(Regex.Escape));
            var results = _cars.Where(arg => Regex.IsMatch(arg.Searchable(), replacedText) || Regex.IsMatch(Regex.Replace(arg.Searchable(), @"\s+",""), replacedText)).OrderBy(arg => arg.ToLowerInvariant());

            return results.ToList();
        }

        public async Task<ImageSource> PickPhotoAsync()
        {
            if (CrossMedia.Current.IsPickPhotoSupported)
            {
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Medium });

                if (file != null)
                {
			        // Not awaited: the upload runs on its own and logs its own failures while the
			        // image is returned at once.
			        UploadPhotoAsync(file);
				    // The stream factory disposes the MediaFile after taking its stream.
				    return ImageSource.FromStream(() => {
						var stream = file.GetStream();
						file.Dispose();
						return stream;
					});
                }
            }

			// Null when picking is unsupported or nothing was chosen.
			return null;
        }

		public async Task<ImageSource> TakePhotoAsync()
		{
			if (CrossMedia.Current.IsTakePhotoSupported)
			{
				// Camera shots are limited to 500 on their longer side.
				var file = await CrossMedia.Current.TakePhotoAsync (new StoreCameraMediaOptions { MaxWidthHeight = 500, PhotoSize = PhotoSize.MaxWidthHeight });

				if (file != null)
				{
					UploadPhotoAsync(file);
				    return ImageSource.FromStream(() => {
				        var stream = file.GetStream();
				        file.Dispose();
				        return stream;
				    });
				}
			}

            return null;
		}

        /// <summary>
        /// Posts delete=true to the avatar endpoint and returns the default avatar whatever the
        /// status code; an exception from the post faults the task instead, which the page's
        /// continuation skips.
        /// </summary>
        public async Task<ImageSource> RemovePhotoAsync()
        {
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("delete", "true")
            });

            var response = await Api.Client.PostAuthorizedAsync("/users/avatar", content);

            if (response.IsSuccessStatusCode)
            {
                var str = await response.Content.ReadAsStringAsync();
                var item = JsonConvert.DeserializeObject<ItemResponse<User>>(str);
            }

            return ImageSource.FromUri(Avatar.Default.SmallUri);
        }

		/// <summary>
		/// Callers cannot await this; failures are caught and logged here. The file stream is sent
		/// as multipart field "avatar" with file name "avatar".
		/// </summary>
		async void UploadPhotoAsync(MediaFile file)
		{
			try
			{
				using (var content = new MultipartFormDataContent())
				{
					var fileContent = new StreamContent(file.GetStream());
					content.Add(fileContent, "avatar", "avatar");

					var response = await Api.Client.PostAuthorizedAsync("/users/avatar", content);
				}
			}
			catch (Exception ex)
			{
				App.Logger.TrackException(ex);
			}
		}
	}
}
