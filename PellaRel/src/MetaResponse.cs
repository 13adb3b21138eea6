using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PellaRel
{
	/// <summary>
	/// Meta responses are sent by the API in JSON format, to makes parsing data easier we do the same.
	/// </summary>
	public class MetaResponse
	{
        [JsonProperty("pagination")]
        public MetaPaginationResponse Pagination
        {
            get;
            set;
        }
	}
}
