/*
 * Category of an incident or filter, with one shared default instance.
 */
using Newtonsoft.Json;
using PellaRel.Resx;

namespace PellaRel
{
    public class Category : Checkable
    {
        /// <summary>
        /// A single static instance that is shared everywhere, so changing its IsChecked affects
        /// every user of it.
        /// </summary>
        [JsonIgnore]
        public readonly static Category Default = new Category
        {
            Name = "UNKNOWN",
            IsChecked = true
        };

    }
}
