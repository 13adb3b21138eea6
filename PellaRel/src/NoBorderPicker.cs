/*
 * A picker without border that shows a placeholder, as NoBorderPickerRenderer draws it.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class NoBorderPicker : Picker
	{
		/// <summary>
		/// Bindable, so XAML can set, style or bind the placeholder text; it is null by default.
		/// </summary>
		public static BindableProperty PlaceholderProperty =
			BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(NoBorderPicker), default(string));

		public static BindableProperty PlaceholderColorProperty =
			BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(NoBorderPicker), Color.Default);

		/// <summary>
		/// Goes through the bindable property, so values set in code and values set by a binding
		/// change the same stored value.
		/// </summary>
		public string Placeholder
		{
			get { return (string)GetValue(PlaceholderProperty); }
			set { SetValue(PlaceholderProperty, value); }
		}

		public Color PlaceholderColor
		{
			get { return (Color)GetValue(PlaceholderColorProperty); }
			set { SetValue(PlaceholderColorProperty, value); }
		}
	}
}
