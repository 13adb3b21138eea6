/*
 * Base for stored and serialized models: each new instance gets a fresh GUID string as Id, and
 * loaded data can then overwrite it through the public setter.
 */
using Newtonsoft.Json;
using System;
using MvvmHelpers;
using SQLite;

namespace PellaRel
{
    public abstract class MyModel : ObservableObject, IModel
    {
        [PrimaryKey, JsonProperty("id")]
        public string Id { get; set; }

        public MyModel()
        {
            Id = UniqueId;
        }

        [JsonIgnore]
        public string UniqueId
        {
            get
            {
                return Guid.NewGuid().ToString();
            }
        }
    }
}
