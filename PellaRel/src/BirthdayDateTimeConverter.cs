using Newtonsoft.Json.Converters;

namespace PellaRel
{
    /// <summary>
    /// converts json birthday into datetime with no time
    /// </summary>
    public class BirthdayDateTimeConverter : IsoDateTimeConverter
    {
        public BirthdayDateTimeConverter()
        {
            DateTimeFormat = "yyyy-MM-dd";
        }
    }
}
