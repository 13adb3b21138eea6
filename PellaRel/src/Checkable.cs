/*
 * Base for named, selectable items whose equality and hash depend on Name alone; new instances
 * start checked.
 */
using Newtonsoft.Json;
using SQLite;
using PellaRel.Resx;

namespace PellaRel
{
    public class Checkable : MyModel
    {
        [JsonIgnore]
        public string Name { get; set; }

        [JsonIgnore, Ignore]
        public string DisplayName
        {
            // The resource key is "Checkable" plus the runtime type name plus the title-cased
            // Name, so a Category named HAZARD looks up CheckableCategory followed by that
            // title-cased text; a missing entry falls back to Name.
            get { return Resources.ResourceManager.GetString("Checkable" + GetType().Name + Name.ToTitleCase()) ?? Name; }
        }

        private bool _checked = true;

        [Ignore]
        public bool IsChecked
        {
            get { return _checked; }
            set { SetProperty(ref _checked, value); }
        }

        public override bool Equals(object obj)
        {
            return obj is Checkable other && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
