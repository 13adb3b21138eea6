/*
 * A content view that holds an ad unit ID as a bindable property, so it can be set from XAML or
 * bindings; it draws nothing itself, and its constructor zeroes padding and margin.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class AdMobView : ContentView
	{
		public static BindableProperty AdUnitIdProperty =
			BindableProperty.Create(
				propertyName: nameof(AdUnitId),
				returnType: typeof(string),
				declaringType: typeof(AdMobView),
				defaultValue: default(string));

		public string AdUnitId
		{
			get { return (string)GetValue(AdUnitIdProperty); }
			set { SetValue(AdUnitIdProperty, value); }
		}

		public AdMobView()
		{
			Padding = new Thickness(0);
			Margin = new Thickness(0);
		}
	}
}
