using System;

using Newtonsoft.Json;

namespace PellaRel
{
    /// <summary>
    /// class that contain urls for small, medium and large user profile images 
    /// </summary>
    public class Avatar
    {
        /// <summary>
        /// url for small profile image
        /// </summary>
        [JsonProperty("small", NullValueHandling = NullValueHandling.Ignore)]
        public string Small { get; set; }

        /// <summary>
        /// uri for small profile image
        /// </summary>
        [JsonIgnore]
        public Uri SmallUri
        {
            get { return new Uri(Small); }
        }

        /// <summary>
        /// url for medium profile image
        /// </summary>
        [JsonProperty("medium", NullValueHandling = NullValueHandling.Ignore)]
        public string Medium { get; set; }

        /// <summary>
        /// uri for medium profile image
        /// </summary>
        [JsonIgnore]
        public Uri MediumUri
        {
            get { return new Uri(Medium); }
        }

        /// <summary>
        /// url for large profile image
        /// </summary>
        [JsonProperty("large", NullValueHandling = NullValueHandling.Ignore)]
        public string Large { get; set; }

        /// <summary>
        /// uri for large profile image
        /// </summary>
        [JsonIgnore]
        public Uri LargeUri
        {
            get { return new Uri(Large); }
        }

        /// <summary>
        /// user default avatar images
        /// </summary>
        [JsonIgnore]
        public static readonly Avatar Default = new Avatar
        {
            Small = "https://www.pellarel.example//img/avatar/small/placeholder.jpg",
            Medium = "https://www.pellarel.example//img/avatar/medium/placeholder.jpg",
            Large = "https://www.pellarel.example//img/avatar/large/placeholder.jpg"
        };
    }
}
