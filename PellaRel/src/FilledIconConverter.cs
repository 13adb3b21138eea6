/*
 * Picks a filled or empty icon file from a bool, using the binding parameter as the base file
 * name.
 */
using System;
using System.Globalization;
using PellaRel.Resx;
using Xamarin.Forms;

namespace PellaRel
{
    class FilledIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With parameter "ic_heart", true gives "ic_heart_full.png". False, null or a non-bool
            // value gives "ic_heart_empty.png".
            var def = $"{parameter}_empty.png";
            
            try {
                if ((bool)value)
                    def = $"{parameter}_full.png";

                return def;
            } catch (Exception) {
                // ignored
            }
            return def;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
