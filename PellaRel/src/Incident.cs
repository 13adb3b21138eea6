/*
 * Holds one traffic incident as received from JSON and stored in SQLite, along with helpers that
 * build styled text for the UI. State, street and category each appear three ways: the raw JSON
 * string, a stored id, and a linked object that is neither stored nor serialized. The formatted
 * properties build a new FormattedString from Origin, Destination and Locations on every read.
 * PinLabel combines the linked street with that text.
 */
using Newtonsoft.Json;
using GeoJSON.Net.Geometry;
using System;
using SQLite;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using PellaRel.Resx;

namespace PellaRel
{
    public class Incident : MySyncModel
    {
        [JsonProperty("state")]
        public string StateString { get; set; }

        [JsonIgnore]
        public string StateId { get; set; }

        [Ignore, JsonIgnore]
        public State State { get; set; }

        [JsonProperty("street")]
        public string StreetString { get; set; }

        [JsonIgnore]
        public string StreetId { get; set; }

        [Ignore, JsonIgnore]
        public Road Street { get; set; }

        [JsonProperty("category")]
        public string CategoryString { get; set; }

        [JsonIgnore]
        public string CategoryId { get; set; }

        [Ignore, JsonIgnore]
        public Category Category { get; set; }

        [JsonProperty("origin")]
        public string Origin { get; set; }

        [JsonProperty("destination")]
        public string Destination { get; set; }

        [JsonProperty("locations")]
        public string Locations { get; set; }

        [JsonProperty("extent")]
        public int Extent { get; set; }

        [JsonProperty("delay")]
        public int Delay { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Built from Latitude and Longitude on each read, so it always reflects the current
        /// coordinates.
        /// </summary>
        [Ignore, JsonIgnore]
        public Position Position => new Position(Latitude, Longitude);

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        /// <summary>
        /// Not mapped from JSON, so it keeps its default value unless code sets it.
        /// </summary>
        [JsonIgnore]
        public DateTime ReportedAt { get; set; }

        [JsonProperty("expires_at")]
        public DateTime ExpiresAt { get; set; }

        [Ignore, JsonIgnore]
        public FormattedString FormattedDirection
        {
            get
            {
                var text = new FormattedString();
                // When both ends are present, the result is "Origin > Destination" as three spans.
                // With Origin missing, Destination is shown alone; otherwise Origin is shown
                // alone.
                if (Origin != null && Destination != null)
                {
                    text.Spans.Add(new Span { Text = Origin, ForegroundColor = Color.FromHex("#232F35") });
                    text.Spans.Add(new Span { Text = " > ", ForegroundColor = Color.FromHex("#72B4AE") });
                    text.Spans.Add(new Span { Text = Destination, ForegroundColor = Color.FromHex("#232F35") });
                }
                else if (Origin == null)
                {
                    text.Spans.Add(new Span { Text = Destination, ForegroundColor = Color.FromHex("#232F35") });
                }
                else
                {
                    text.Spans.Add(new Span { Text = Origin, ForegroundColor = Color.FromHex("#232F35") });
                }
                return text;
            }
        }

        [Ignore, JsonIgnore]
        public FormattedString FormattedText
        {
            get
            {
                var text = new FormattedString();
                // A null Locations yields an empty FormattedString.
                if (Locations != null)
                {
                    // Locations holds one place per line, and exactly two lines are read as a
                    // from/to pair.
                    var locationStrings = Locations.Split(new string[] { "\n" }, StringSplitOptions.None);
                    if (locationStrings.Length == 2)
                    {
                        text.Spans.Add(new Span { Text = Resources.IncidentBetweenFromLabel, ForegroundColor = Color.FromHex("#72B4AE") });
                        text.Spans.Add(new Span { Text = locationStrings[0], ForegroundColor = Color.FromHex("#232F35") });
                        // The line break keeps the "to" part on its own line.
                        text.Spans.Add(new Span { Text = "\r\n" });
                        text.Spans.Add(new Span { Text = Resources.IncidentBetweenToLabel, ForegroundColor = Color.FromHex("#72B4AE") });
                        text.Spans.Add(new Span { Text = locationStrings[1], ForegroundColor = Color.FromHex("#232F35") });
                    }
                    else
                    {
                        // Any other count, whether one line or more than two, shows only the first
                        // line after the "at" label; for example, "Exit 4\nExit 5\nExit 6" shows
                        // just Exit 4.
                        text.Spans.Add(new Span { Text = Resources.IncidentAtLabel, ForegroundColor = Color.FromHex("#72B4AE") });
                        text.Spans.Add(new Span { Text = locationStrings[0], ForegroundColor = Color.FromHex("#232F35") });
                    }
                }
                return text;
            }
        }

        [Ignore, JsonIgnore]
        public string PinLabel
        {
            get
            {
                if (Street != null)
                {
                    // The interpolation uses the FormattedString's string form. Without a linked
                    // street, the name of the shared Road.Default is used instead.
                    return $"{Street.Name} {FormattedText}";
                }
                return $"{Road.Default.Name} {FormattedText}";
            }
        }
    }
}
