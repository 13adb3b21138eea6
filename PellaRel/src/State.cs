/*
 * A named, checkable state with a stored ShortName, a shared Default instance and a runtime-only
 * list of its roads.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace PellaRel
{
    public class State : Checkable
    {
        [JsonIgnore]
        public static readonly State Default = new State { Name = "State", IsChecked = true };

        public string ShortName { get; set; }

        [Ignore]
        public List<Road> Roads { get; set; } = new List<Road>();
    }
}
