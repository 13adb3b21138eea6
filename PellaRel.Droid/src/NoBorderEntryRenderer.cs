/*
 * Renders NoBorderEntry with the standard Android entry, then removes the native control's
 * background, which draws its border.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(PellaRel.NoBorderEntry), typeof(PellaRel.Droid.NoBorderEntryRenderer))]
namespace PellaRel.Droid
{
    using Android.Content;
    using Android.Graphics.Drawables;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    public class NoBorderEntryRenderer : EntryRenderer
    {
        public NoBorderEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control can be null when this runs, so the background is changed only once it
            // exists.
            if (Control != null)
            {
                // remove us some border
                Control.Background = null;
            }
        }
    }
}
