/*
 * Keeps the signed-in user's profile in the settings and pulls it from the server.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PellaRel
{
	public class MyUserManager : IUserManager
	{
		public User CurrentUser
		{
			get { return MySettings.Current.UserProfile; }
			set { MySettings.Current.UserProfile = value; }
		}

		public async Task SyncAsync()
		{
			try
			{
				var response = await Api.Client.GetAuthorizedAsync("/users");
				var result = JsonConvert.DeserializeObject<ItemResponse<User>>(await response.Content.ReadAsStringAsync());

				if (result?.Data != null)
				{
					CurrentUser = result.Data;
				}
			}
			catch (System.Exception ex)
			{
				App.Logger.TrackException(ex);
			}
		}
	}
}
