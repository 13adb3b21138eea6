/*
 * JSON envelopes for server replies: a token, a "data" list or single item, and an error body.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PellaRel
{
    public class AuthResponse
    {
        [JsonProperty("jwt")]
        public string Token { get; set; }
    }

    public class CollectionResponse<T> where T : class
    {
        [JsonProperty("data")]
        public List<T> Data { get; set; }
    }

    public class ErrorResponse
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("errors")]
        public Dictionary<string, List<string>> Errors { get; set; }

        [JsonIgnore]
        public string ErrorMessage
        {
            get
            {
                // Each error list is joined by newlines, prefixed with "- " and ended with a
                // newline; for example, {"email": ["taken", "invalid"]} gives "-
                // taken\ninvalid\n". Message is not included, and a reply with no errors gives an
                // empty string.
                var localizedErrorString = string.Empty;
                if (Errors != null && Errors.Count > 0)
                {
                    foreach (var error in Errors.Values)
                    {
                        localizedErrorString += $"- {string.Join("\n", error)}\n";
                    }

                    return localizedErrorString;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }

    public class ItemResponse<T> where T : class
    {
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
