/*
 * A rounded-corner view that shows a street name as a bold centred label, choosing its colours
 * from the name's first letter each time Street changes.
 */
using Xamarin.Forms;

namespace PellaRel
{
	public class StreetSignView : RoundedCornerContentView
	{
		public static BindableProperty StreetProperty =
			BindableProperty.Create ("Street", typeof(string), typeof(StreetSignView), default(string), BindingMode.OneWay);

		public string Street {
			get { return (string)GetValue(StreetProperty); }
			set { SetValue (StreetProperty, value); }
		}

		protected override void OnPropertyChanged (string propertyName = null)
		{
			base.OnPropertyChanged (propertyName);

			// Changes to any other property only reach the base class.
			if (propertyName == StreetProperty.PropertyName) {
				Color background = Color.White;
				Color text = Color.Black;
				Color border = Color.Gray;

				// A null street leaves the colours and content as they were.
				if (Street != null) {
					// Names starting with A, B or L get their own colours, while any other name
					// keeps the white, black and grey defaults. For example, "B12" matches only
					// the B check and gets black text and a black border.
					if (Street.StartsWith ("A")) {
						background = Color.FromHex ("#1E5FBB");
						text = Color.White;
						border = Color.FromHex("#1E5FBB");
					}
					if (Street.StartsWith ("B")) {
						background = Color.FromHex ("#FEF450");
						text = Color.Black;
						border = Color.Black;
					}
					if (Street.StartsWith ("L")) {
						background = Color.FromHex ("#EFEFEF");
						text = Color.Black;
						border = Color.Black;
					}

					BackgroundColor = background;
					BorderColor = border;
					BorderWidth = 1;

					Content = new Label {
						Text = Street,
						FontAttributes = FontAttributes.Bold,
						FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
						TextColor = text,
						HorizontalTextAlignment = TextAlignment.Center,
						VerticalTextAlignment = TextAlignment.Center
					};
				}
			}
		}
	}
}
