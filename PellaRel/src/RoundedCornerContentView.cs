/*
 * A content view with a border colour and width, which the platform draws with rounded corners.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class RoundedCornerContentView : ContentView
	{
		public static BindableProperty BorderColorProperty =
			BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedCornerContentView), Color.Default);

		public static BindableProperty BorderWidthProperty =
			BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(RoundedCornerContentView), 0d);

		public Color BorderColor
		{
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}

		public double BorderWidth
		{
			get { return (double)GetValue(BorderWidthProperty); }
			set { SetValue(BorderWidthProperty, value); }
		}
	}
}
