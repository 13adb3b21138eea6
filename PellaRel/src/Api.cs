using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace PellaRel
{
	public class Api
	{
		static ApiClient client;
		int bufferSize = 1024000;

		/// <summary>
		/// Gets the initialized API client.
		/// </summary>
		public static ApiClient Client
		{
			get
			{
				if (client == null)
				{
					throw new NotSupportedException("The ApiClient is not correctly loaded.");
				}
				return client;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PellaRel.Api"/> class.
		/// </summary>
		/// <param name="baseUrl">Base URL for API.</param>
		/// <param name="apiVersion">API version.</param>
		public Api(string baseUrl, string apiVersion = Keys.ApiVersion)
		{
			client = new ApiClient(baseUrl, apiVersion);
			client.MaxResponseContentBufferSize = bufferSize;
		}

		/// <summary>
		/// Initializes the instance of the API client.
		/// </summary>
		/// <param name="baseUrl">Base URL for API.</param>
		/// <param name="apiVersion">API version.</param>
		public static Api Init(string baseUrl, string apiVersion = Keys.ApiVersion)
		{
			return new Api(baseUrl, apiVersion);
		}

		/// <summary>
		/// User sign in via Email and Password.
		/// </summary>
		/// <param name="email">Email.</param>
		/// <param name="password">Password.</param>
		public async static Task<bool> LoginAsync(string email, string password)
		{
			var postParameters = new FormUrlEncodedContent(new[] {
				new KeyValuePair<string, string>("email", email),
				new KeyValuePair<string, string>("password", password)
			});

			var response = await client.PostAsync($"/auth/signin", postParameters);
			var content = await response.Content.ReadAsStringAsync();

			switch (response.StatusCode)
			{
				case HttpStatusCode.OK:
					var token =  JsonConvert.DeserializeObject<AuthResponse>(content).Token;
					if (token != null)
					{
						client.SetAuthToken(token);
						return true;
					}
					throw new UnprocessableEntityException();
				case HttpStatusCode.Forbidden:
					throw new NotAuthorizedException();
				default:
					var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(content);
					throw new UnprocessableEntityException(errorResponse.ErrorMessage);
			}
		}

		/// <summary>
		/// User sign in via Facebook.
		/// </summary>
		/// <param name="accessToken">Access token.</param>
		public async static Task<bool> ViaFacebookAsync(string accessToken)
		{
			var postParameters = new FormUrlEncodedContent(new[] {
				new KeyValuePair<string, string>("access_token", accessToken)
			});

			var response = await client.PostAsync($"/auth/facebook", postParameters);
			var content = await response.Content.ReadAsStringAsync();

			switch (response.StatusCode)
			{
				case HttpStatusCode.OK:
					var token = JsonConvert.DeserializeObject<AuthResponse>(content).Token;
					if (token != null)
					{
						client.SetAuthToken(token);
						return true;
					}
					throw new UnprocessableEntityException();
				case HttpStatusCode.Forbidden:
					throw new NotAuthorizedException();
				default:
					var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(content);
					throw new UnprocessableEntityException(errorResponse.ErrorMessage);
			}
		}

		/// <summary>
		/// Creates a new user and signs him in.
		/// </summary>
		/// <param name="email">Email.</param>
		/// <param name="password">Password.</param>
		public async static Task<bool> RegisterAsync(string email, string password)
		{
			var postParameters = new FormUrlEncodedContent(new[] {
				new KeyValuePair<string, string>("email", email),
				new KeyValuePair<string, string>("password", password),
				new KeyValuePair<string, string>("password_confirmation", password)
			});

			var response = await client.PostAsync($"/auth/signup", postParameters);
			var content = await response.Content.ReadAsStringAsync();

			switch (response.StatusCode)
			{
				case HttpStatusCode.OK:
					var token = JsonConvert.DeserializeObject<AuthResponse>(content).Token;
					if (token != null)
					{
						client.SetAuthToken(token);
						return true;
					}
					throw new UnprocessableEntityException();
				case HttpStatusCode.Forbidden:
					throw new NotAuthorizedException();
				default:
					var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(content);
					throw new UnprocessableEntityException(errorResponse.ErrorMessage);
			}
		}

		/// <summary>
		/// Sends a reset email to the given email address if an account exists.
		/// </summary>
		/// <param name="email">Email.</param>
		public async static Task<bool> ResetPasswordAsync(string email)
		{
			var postParameters = new FormUrlEncodedContent(new[] {
				new KeyValuePair<string, string>("email", email)
			});

			var response = await client.PostAsync($"/auth/reset", postParameters);
			var content = await response.Content.ReadAsStringAsync();

			switch (response.StatusCode)
			{
				case HttpStatusCode.Created:
					return true;
				case HttpStatusCode.PreconditionFailed:
					throw new ResetFailedException();
				default:
					var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(content);
					throw new UnprocessableEntityException(errorResponse.ErrorMessage);
			}
		}

		/// <summary>
		/// Registers the user device to receive push notifications.
		/// </summary>
		public async static Task<bool> RegisterDeviceAsync(string device, string platform, string locale, string settings = null)
		{
			var parameters = new FormUrlEncodedContent(new[] {
				new KeyValuePair<string, string>("device", device),
				new KeyValuePair<string, string>("platform", platform),
				new KeyValuePair<string, string>("locale", locale),
				new KeyValuePair<string, string>("settings", settings)
			});

			await client.PostAuthorizedAsync($"/push/installation", parameters);
			return true;
		}

		/// <summary>
		/// Unregister the user device from push notifications.
		/// </summary>
		public async static Task<bool> UnregisterDeviceAsync(string device, string platform)
		{
			var parameters = new FormUrlEncodedContent(new[] {
				new KeyValuePair<string, string>("device", device),
				new KeyValuePair<string, string>("platform", platform)
			});

			await client.DeleteAuthorizedAsync($"/push/installation", parameters);
			return true;
		}
	}
}
