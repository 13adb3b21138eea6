/*
 * One-way value converters for the tour and status images. Each turns a bound value into a label,
 * an opacity or an image name. If the cast fails, the exception is caught and a fixed default is
 * returned. ConvertBack always throws, so these suit one-way bindings only.
 */
using System;
using System.Globalization;
using PellaRel.Resx;
using Xamarin.Forms;

namespace PellaRel
{
    public class NextSkipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A true value gives the "let's go" label. False, null or anything that is not a bool
            // keeps the "next" label.
            var def = Resources.NextLabel;
            
            try {
                if ((bool)value)
                    def = Resources.LetsGoLabel;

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

    public class BoolOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False gives 0, fully transparent. True, null or a non-bool gives 1.
            double def = 1;

            try {
                if (!(bool)value)
                    def = 0;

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

    public class SmileyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try {
                // Unboxing works only for a boxed double. An int or a null throws, is caught and
                // gives green.
                var ratio = (double)value;
                // Exactly 0 or at least 0.75 is green, 0.5 up to 0.75 is yellow, and everything
                // else, negatives included, is red (0.3 gives red).
                if (ratio >= 0.75 || ratio == 0)
                    return "ic_smiley_green.png";
                if (ratio >= 0.5)
                    return "ic_smiley_yellow.png";
                return "ic_smiley_red.png";
            } catch (Exception) {
                // ignored
            }
            return "ic_smiley_green.png";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
