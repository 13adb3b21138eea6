using System.Collections.Generic;
using Newtonsoft.Json;

namespace PellaRel
{
	/// <summary>
	/// Paginated collection responses are sent by the API in JSON format that is wrapped in a data attribute, to makes parsing data easier we do the same.
	/// </summary>
	public class PaginatedCollectionResponse<T> where T : class
	{
		[JsonProperty("data")]
		public List<T> Data
		{
			get;
			set;
		}

		[JsonProperty("meta")]
		public MetaResponse Meta
		{ 
			get;
			set;
		}
	}
}
