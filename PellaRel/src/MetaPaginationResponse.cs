using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PellaRel
{
	/// <summary>
	/// Meta pagination responses are sent by the API in JSON format, to makes parsing data easier we do the same.
	/// </summary>
	public class MetaPaginationResponse
	{
		[JsonProperty("total")]
		public int Total
		{
			get;
			set;
		}
		[JsonProperty("count")]
		public int Count
		{
			get;
			set;
		}
		[JsonProperty("per_page")]
		public int PerPage
		{
			get;
			set;
		}
		[JsonProperty("current_page")]
		public int CurrentPage
		{
			get;
			set;
		}
		[JsonProperty("total_pages")]
		public int TotalPages
		{
			get;
			set;
		}
        [JsonProperty("links")]
        object links { get; set; }

		[JsonIgnore]
		public bool HasNextPage
		{
			get
			{
				if (links is JObject)
				{
					JObject result = (JObject)links;
				    if (result.Property("next") != null)
				    {
				        return true;
				    }
				}

				return false;
			}
		}

		[JsonIgnore]
		public bool HasPreviousPage
		{
			get
			{
				if (links is JObject)
				{
					JObject result = (JObject)links;
					if (result.Property("previous") != null)
					{
						return true;
					}
				}

				return false;

			}
		}


	}
}
