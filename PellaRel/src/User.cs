/*
 * Holds the signed-in user's profile for JSON exchange, with shared Default and Genders values
 * built from localized resources. Gender and birthday are serialized through private fields.
 * Public string properties translate those fields to and from localized display text.
 */
using Newtonsoft.Json;
using PellaRel.Resx;
using System;

namespace PellaRel
{
    public class User
    {
        [JsonIgnore]
        public static readonly User Default = new User { Email = Resources.NotSignedInLabel, Avatar = Avatar.Default };

        [JsonIgnore]
        public static readonly string[] Genders = new[] { Resources.GenderMaleLabel, Resources.GenderFemaleLabel };

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("realname", NullValueHandling = NullValueHandling.Ignore)]
        public string Realname { get; set; }

        /// <summary>
        /// Holds "m", "f" or an empty string. Reading returns null for blank, the first Genders
        /// label for "m", and the second label for anything else.
        /// </summary>
        [JsonProperty("gender", NullValueHandling = NullValueHandling.Ignore)]
        private string gender { get; set; } = string.Empty;

        [JsonIgnore]
        public string Gender
        {
            get
            {
                if (String.IsNullOrWhiteSpace(gender))
                {
                    return null;
                }
                else if (gender == "m")
                {
                    return Genders[0];
                }
                return Genders[1];
            }
            set
            {
                // Either the localized male label or "m" stores "m". Blank input stores an empty
                // string, and any other text stores "f".
                if (value == Genders[0] || value == "m")
                {
                    gender = "m";
                }
                else
                {
                    gender = String.IsNullOrWhiteSpace(value) ? string.Empty : "f";
                }
            }
        }

        [JsonProperty("birthday", NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(BirthdayDateTimeConverter))]
        private DateTime? birthday { get; set; }

        [JsonIgnore]
        public string Birthday
        {
            get
            {
                if (birthday != null)
                {
                    // An unset birthday reads as an empty string.
                    return birthday.Value.ToCultureShortDate();
                }
                return string.Empty;
            }
            set
            {
                // When FromCultureShortDate returns null, the previous birthday is kept unchanged
                // instead of being cleared.
                var result = value.FromCultureShortDate();
                if (result != null)
                {
                    birthday = result;
                }
            }
        }

        [JsonProperty("car", NullValueHandling = NullValueHandling.Ignore)]
        public string Car { get; set; } = string.Empty;

        [JsonProperty("avatars", NullValueHandling = NullValueHandling.Ignore)]
        public Avatar Avatar { get; set; }
    }
}
