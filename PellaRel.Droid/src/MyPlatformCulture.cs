namespace PellaRel.Droid
{
    /// <summary>
    /// A platform locale name split into its parts; the language code is the part before the
    /// first '-'.
    /// </summary>
    public class MyPlatformCulture
    {
        public MyPlatformCulture(string platformCultureString)
        {
            PlatformString = platformCultureString;
            LanguageCode = platformCultureString.Split('-')[0];
        }

        public string PlatformString { get; }

        public string LanguageCode { get; }
    }
}
