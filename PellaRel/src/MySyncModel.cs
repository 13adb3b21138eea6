/*
 * Adds the server's creation, update and deletion fields, with both timestamps read and written
 * through CustomDateTimeConverter. It also adds two local-only fields that JSON never reads or
 * writes.
 */
using Newtonsoft.Json;
using System;

namespace PellaRel
{
    public abstract class MySyncModel : MyModel
    {
        [JsonConverter(typeof(CustomDateTimeConverter)), JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at"), JsonConverter(typeof(CustomDateTimeConverter))]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }

        [JsonIgnore]
        public bool IsDirty { get; set; }

        [JsonIgnore]
        public DateTime RequestedAt { get; set; }
    }
}
