/*
 * Renders NoBorderPicker with the standard Android picker, clears the control's background, and
 * shows the element's Placeholder as native hint text in PlaceholderColor. The hint is set when
 * the control first exists and again whenever a matching placeholder property change is reported.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(PellaRel.NoBorderPicker), typeof(PellaRel.Droid.NoBorderPickerRenderer))]
namespace PellaRel.Droid
{
    using Android.Content;
    using Android.Graphics.Drawables;
    using Android.Widget;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using System.ComponentModel;

    public class NoBorderPickerRenderer : PickerRenderer
    {
        public NoBorderPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                UpdatePlaceholder();

                // remove us some border
                Control.Background = null;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // The names compared are those of Entry's placeholder properties, so a change
            // refreshes the hint only when its property name matches one of them.
            if (e.PropertyName == Entry.PlaceholderProperty.PropertyName
                || e.PropertyName == Entry.PlaceholderColorProperty.PropertyName)
            {
                this.UpdatePlaceholder();
            }
        }

        private void UpdatePlaceholder()
        {
            // Element is cast to NoBorderPicker to reach its Placeholder and PlaceholderColor; the
            // color is converted to an Android color for the hint.
            var picker = Element as NoBorderPicker;
            Control.Hint = picker.Placeholder;
            Control.SetHintTextColor(picker.PlaceholderColor.ToAndroid());
        }
    }
}
