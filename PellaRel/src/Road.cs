/*
 * A named, checkable road whose kind comes from the first letter of its Name, with a runtime-only
 * list of linked states.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace PellaRel
{
    public class Road : Checkable
    {
        [JsonIgnore]
        public static readonly Road Default = new Road { Name = "ABC", IsChecked = true };

        [Ignore]
        public RoadType Type
        {
            get
            {
                // A case-sensitive prefix test that needs a non-null Name: "A7" is Highway, "B2"
                // is Motorway, "L1" is Primary, and anything else is Unknown.
                if (Name.StartsWith("A"))
                {
                    return RoadType.Highway;
                }
                else if (Name.StartsWith("B"))
                {
                    return RoadType.Motorway;
                }
                else if (Name.StartsWith("L"))
                {
                    return RoadType.Primary;
                }
                else
                {
                    return RoadType.Unknown;
                }
            }
        }

        [Ignore]
        public List<State> States { get; set; } = new List<State>();
    }
}
