/*
 * Describes one traffic filter as four selection strings, each either "All" or a chosen value.
 * SQLite keeps the four unique as a composite index, and JSON carries them as states, highways,
 * roads and categories. Name joins the four with '|' and drives equality, hashing, the display
 * label and the initial and app-start checks. The lists, counts and labels beside them are
 * runtime-only, so they are neither stored nor serialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using PellaRel.Resx;

namespace PellaRel
{
    public class Filter : MySyncModel
    {
        [JsonIgnore]
        public string Name => $"{SelectedStates}|{SelectedHighways}|{SelectedRoads}|{SelectedCategories}";

        [JsonIgnore, Ignore]
        public string DisplayName
        {
            get
            {
                // Otherwise each "|All" is dropped, a remaining "All" becomes the localized
                // all-option text, and category codes become localized names. For example,
                // "All|A1|All|HAZARD" first becomes "All|A1|HAZARD", then the all-option text,
                // "|A1|" and the localized hazard label.
                if (Name == "All|All|All|All")
                    return Resources.InitialFilterName;
                else
                    return Name.Replace("|All", "").Replace("All", Resources.FilterAllOptionString)
                    .Replace("ACCIDENT", Resources.CheckableCategoryAccident)
                    .Replace("CLOSURE", Resources.CheckableCategoryClosure)
                    .Replace("CONGESTION", Resources.CheckableCategoryCongestion)
                    .Replace("CONSTRUCTION", Resources.CheckableCategoryConstruction)
                    .Replace("HAZARD", Resources.CheckableCategoryHazard)
                    .Replace("OBSTRUCTION", Resources.CheckableCategoryObstruction)
                    .Replace("OTHER", Resources.CheckableCategoryOther)
                    .Replace("PLANNED", Resources.CheckableCategoryPlanned)
                    .Replace("RESTRICTION", Resources.CheckableCategoryRestriction)
                    .Replace("WEATHER", Resources.CheckableCategoryWeather)
                    .Replace("UNKNOWN", "");
            }
        }

        [JsonIgnore, Ignore]
        public bool IsAppStart => Name == MySettings.Current.AppStartFilter;

        [JsonIgnore, Ignore]
        public bool IsInitial
        {
            get
            {
                if (Name == "All|All|All|All")
                    return true;
                else
                    return false;
            }
        }

        [JsonProperty("notifications_enabled")]
        public bool NotificationsEnabled { get; set; } = true;

        private bool isFavorite = false;

        [JsonIgnore]
        public bool IsFavorite
        {
            get { return isFavorite; }
            set { SetProperty(ref isFavorite, value); }
        }

        [JsonIgnore]
        public bool AskedForFavorite { get; set; }

        [JsonIgnore]
        public bool AllStates => SelectedStates == "All";

        [JsonIgnore]
        public bool AllHighways => SelectedHighways == "All";

        [JsonIgnore]
        public bool AllRoads => SelectedRoads == "All";

        [JsonIgnore]
        public bool AllCategories => SelectedCategories == "All";

        /// <summary>
        /// All four columns share the FilterId index name, so the database rejects a second row
        /// with the same combination of selections.
        /// </summary>
        [Indexed(Name = "FilterId", Order = 1, Unique = true), JsonProperty("states")]
        public string SelectedStates { get; set; }

        [Indexed(Name = "FilterId", Order = 2, Unique = true), JsonProperty("highways")]
        public string SelectedHighways { get; set; }

        [Indexed(Name = "FilterId", Order = 3, Unique = true), JsonProperty("roads")]
        public string SelectedRoads { get; set; }

        [Indexed(Name = "FilterId", Order = 4, Unique = true), JsonProperty("categories")]
        public string SelectedCategories { get; set; }

        [JsonIgnore, Ignore]
        public List<State> States { get; set; } = new List<State>();

        [JsonIgnore, Ignore]
        public List<Road> Highways { get; set; } = new List<Road>();

        [JsonIgnore, Ignore]
        public List<Road> Roads { get; set; } = new List<Road>();

        [JsonIgnore, Ignore]
        public List<Category> Categories { get; set; } = new List<Category>();

        [JsonIgnore, Ignore]
        public int IncidentsCount { get; set; }

        [JsonIgnore, Ignore]
        public int ConstructionsCount { get; set; }

        [JsonIgnore, Ignore]
        public string IncidentsCountString => $"{IncidentsCount} {Resources.FavoriteFilterIncidentsLabel}";

        [JsonIgnore, Ignore]
        public string ConstructionsCountString => $"{ConstructionsCount} {Resources.FavoriteFilterConstructionsLabel}";

        [JsonIgnore, Ignore]
        public double TrafficRatio
        {
            // Gives constructions per incident, with zero incidents yielding 0 instead of a
            // division; for example, 3 constructions and 4 incidents give 0.75.
            get
            {
                double calc = 0;
                if (IncidentsCount > 0)
                {
                    calc = (double)ConstructionsCount / IncidentsCount;
                }
                return calc;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is Filter other && other.Name == Name;
        }

        public override int GetHashCode()
        {
            // Name comes from interpolation and is never null, so this hash stays consistent with
            // Equals for any selection values.
            return Name.GetHashCode();
        }
    }
}
