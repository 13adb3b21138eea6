/*
 * Pulls the user's verified purchases from the server; ads are served while there are none.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PellaRel
{
	public class MyPremiumManager : IPremiumManager
	{
		public async Task SyncAsync()
		{
			try
			{
				var response = await Api.Client.GetAuthorizedAsync("/purchases");
				var result = JsonConvert.DeserializeObject<CollectionResponse<string>>(await response.Content.ReadAsStringAsync());

				MySettings.Current.ServeAds = result.Data.Count == 0;
			}
			catch (System.Exception ex)
			{
				App.Logger.TrackException(ex);
			}
		}
	}
}
