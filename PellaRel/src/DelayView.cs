/*
 * Shows a traffic delay as a centered label whose color and size grow with the delay, building a
 * new label each time Delay changes.
 */
using Xamarin.Forms;

namespace PellaRel
{
  public class DelayView : ContentView
  {
    public static BindableProperty DelayProperty = BindableProperty.Create (
      "Delay", typeof(int), typeof(DelayView), 0, BindingMode.OneWay);

    public int Delay {
      get {
        return (int)GetValue (DelayProperty);
      }
      set {
        SetValue (DelayProperty, value);
      }
    }


    protected override void OnPropertyChanged (string propertyName = null)
    {
      base.OnPropertyChanged(propertyName);

      var cl   = Color.FromHex ("#72B4AE");
      var font = NamedSize.Micro;

      if (propertyName == DelayProperty.PropertyName) {
        // More than 10 is red and medium, 6 to 10 is amber and small, and anything else keeps teal
        // and micro. For example, 10 gives amber "~10 min", while 11 gives red.
        if (Delay > 10) {
          cl   = Color.FromHex ("#D85E5E");
          font = NamedSize.Medium;
        }
        else if (Delay > 5) {
          cl   = Color.FromHex ("#E0B24C");
          font = NamedSize.Small;
        }

        Content = new Label () {
          Text                    = FormatDelay (Delay),
          FontSize                = Device.GetNamedSize (font, typeof(Label)),
          TextColor               = cl,
          HorizontalTextAlignment = TextAlignment.Center,
          VerticalTextAlignment   = TextAlignment.Center
        };
      }
    }


    string FormatDelay (int delay)
    {
      // A delay of 0 shows no text, so jams without delay data stay blank.
      if (delay == 0) {
        return string.Empty;
      }

      return string.Format("~{0} min", delay);
    }
  }
}
