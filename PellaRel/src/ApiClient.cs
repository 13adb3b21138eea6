using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Linq;
using Xamarin.Forms;
using System.Net;

namespace PellaRel
{
	public class ApiClient : HttpClient
	{
		/// <summary>
		/// Gets the Authentication.
		/// </summary>
		protected IAuthentication Authentication { get; } = DependencyService.Get<IAuthentication>();

		/// <summary>
		/// Initializes a new instance of the <see cref="PellaRel.ApiClient"/> class.
		/// </summary>
		/// <param name="baseUrl">API base URL.</param>
		/// <param name="apiVersion">API version.</param>
		public ApiClient(string baseUrl, string apiVersion = Keys.ApiVersion)
		{
			BaseAddress = new Uri(baseUrl);
			DefaultRequestHeaders.Add("Accept", $"application/x.pellarel.{apiVersion}+json");
			DefaultRequestHeaders.Add("Accept-Language", System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
		}

		/// <summary>
		/// Set an API authentication token.
		/// </summary>
		/// <param name="token">Authentication token.</param>
		public void SetAuthToken(string token)
		{
			Authentication.Token = token;
		}

		/// <summary>
		/// Performs an authorized GET request.
		/// </summary>
		/// <param name="uri">Resource URI.</param>
		/// <param name="body">HTTP content.</param>
		public async Task<HttpResponseMessage> GetAuthorizedAsync(string uri, HttpContent body = null)
		{
			return await AuthorizedAsync(uri, HttpMethod.Get, body);
		}

		/// <summary>
		/// Performs an authorized POST request.
		/// </summary>
		/// <param name="uri">Resource URI.</param>
		/// <param name="body">HTTP content.</param>
		public async Task<HttpResponseMessage> PostAuthorizedAsync(string uri, HttpContent body = null)
		{
			return await AuthorizedAsync(uri, HttpMethod.Post, body);
		}

		/// <summary>
		/// Performs an authorized PUT request.
		/// </summary>
		/// <param name="uri">Resource URI.</param>
		/// <param name="body">HTTP content.</param>
		public async Task<HttpResponseMessage> PutAuthorizedAsync(string uri, HttpContent body = null)
		{
			return await AuthorizedAsync(uri, HttpMethod.Put, body);
		}

		/// <summary>
		/// Performs an authorized DELETE request.
		/// </summary>
		/// <param name="uri">Resource URI.</param>
		/// <param name="body">HTTP content.</param>
		public async Task<HttpResponseMessage> DeleteAuthorizedAsync(string uri, HttpContent body = null)
		{
			return await AuthorizedAsync(uri, HttpMethod.Delete, body);
		}

		/// <summary>
		/// Performs an authorized HTTP request.
		/// </summary>
		/// <param name="uri">Resource URI.</param>
		/// <param name="method">HTTP method.</param>
		/// <param name="body">HTTP content.</param>
		public async Task<HttpResponseMessage> AuthorizedAsync(string uri, HttpMethod method = null, HttpContent body = null)
		{
			// Remember, we got one retry. :)
			var retry = false;
			// A sent body may be disposed, so each try sends a copy of it.
			var bytes = body == null ? null : await body.ReadAsByteArrayAsync();

			do
			{
				var request = new HttpRequestMessage(method, new Uri(BaseAddress, uri));
				if (body != null)
				{
					request.Content = new ByteArrayContent(bytes);
					foreach (var header in body.Headers)
						request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}

				// Add authoriztion header
				request.Headers.Authorization =
					new AuthenticationHeaderValue("Bearer", Authentication.Token);

				var response = await SendAsync(request);
				var content = await response.Content.ReadAsStringAsync();

				switch (response.StatusCode)
				{
					case HttpStatusCode.OK:
					case HttpStatusCode.Created:
					case HttpStatusCode.Accepted:
					case HttpStatusCode.NoContent:
					case HttpStatusCode.ResetContent:
					case HttpStatusCode.PartialContent:
						return response;
					// Unauthorized status codes
					case HttpStatusCode.Unauthorized:
						// Already retried, throw an exception.
						if (retry)
						{
							throw new NotAuthorizedException();
						}

						// Request a new token, server will update the headers if successful.
						retry = true;
						await RefreshTokenAsync();
						break;
					case HttpStatusCode.NotFound:
						if (content.Contains("user_not_found"))
						{
							Authentication.Logout(false);
							throw new NotAuthorizedException();
						}
						retry = false;
						break;
					default:
						throw new UnprocessableEntityException(content);
						
				}

			} while (retry);

			throw new UnprocessableEntityException();
		}

		/// <summary>
		/// Performs a token refresh request.
		/// </summary>
		public async Task RefreshTokenAsync()
		{
			var request = new HttpRequestMessage(HttpMethod.Get, new Uri(BaseAddress, "/auth/refresh"));

			// Add authoriztion header
			request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token);

			var response = await SendAsync(request);

			if (response.StatusCode == HttpStatusCode.OK)
			{
				var newAccessToken = string.Empty;
				IEnumerable<string> values;
				if (response.Headers.TryGetValues("Authorization", out values))
				{
					newAccessToken = values.FirstOrDefault();
					newAccessToken = newAccessToken.Substring(7).Trim();
				}

				if (newAccessToken != string.Empty)
				{
					Authentication.Token = newAccessToken;
				}
			}
			else
			{
				Authentication.LoginExpired();
			}
		}
	}
}
