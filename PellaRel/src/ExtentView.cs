/*
 * Shows a traffic-jam length as a small, centered teal label, building a new label each time
 * Extent changes.
 */
using Xamarin.Forms;

namespace PellaRel
{
  public class ExtentView : ContentView
  {
    public static BindableProperty ExtentProperty = BindableProperty.Create (
      "Extent", typeof(int), typeof(ExtentView), 0, BindingMode.OneWay);

    public int Extent {
      get {
        return (int)GetValue (ExtentProperty);
      }
      set {
        SetValue (ExtentProperty, value);
      }
    }


    protected override void OnPropertyChanged (string propertyName = null)
    {
      base.OnPropertyChanged(propertyName);

      var cl   = Color.FromHex ("#72B4AE");
      var font = NamedSize.Micro;

      // Only an Extent change rebuilds the content; other property changes leave it as it is.
      if (propertyName == ExtentProperty.PropertyName) {
        Content = new Label () {
          Text                    = FormatExtent (Extent),
          FontSize                = Device.GetNamedSize (font, typeof(Label)),
          TextColor               = cl,
          HorizontalTextAlignment = TextAlignment.Center,
          VerticalTextAlignment   = TextAlignment.Center
        };
      }
    }


    string FormatExtent (int extent)
    {
      // A length of 0 shows no text; for example, 3 becomes "~3 km".
      if (extent == 0) {
        return string.Empty;
      }

      return string.Format("~{0} km", extent);
    }
  }
}
