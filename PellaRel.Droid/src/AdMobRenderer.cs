/*
 * Renders the shared AdMobView on Android as a Google Mobile Ads banner. When the first native
 * control is needed, OnElementChanged builds an AdView with a smart-banner size. It sets the
 * element's HeightRequest from the screen height in density-independent units, starts loading an
 * ad, and then hands the view to the renderer.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(PellaRel.AdMobView), typeof(PellaRel.Droid.AdMobRenderer))]
namespace PellaRel.Droid
{
    using Android.Content;
    using Android.Gms.Ads;
    using Android.Widget;
    using PellaRel;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    public class AdMobRenderer : ViewRenderer<AdMobView, AdView>
    {
        /// <summary>
        /// Ad unit used whenever the element's AdUnitId is null.
        /// </summary>
        private const string DebugAdmobID = "ca-app-pub-3940256099942544/6300978111";

        public AdMobRenderer(Context context) : base(context)
        {
        }

        private int GetSmartBannerDpHeight()
        {
            // Height in pixels divided by density gives dp. For example, 1920 px at density 3.0 is
            // 640, which falls in the middle band and returns 50.
            float screenHeight = this.Resources.DisplayMetrics.HeightPixels / this.Resources.DisplayMetrics.Density;

            if (screenHeight <= 400)
            {
                return 32;
            }
            else if (screenHeight > 400 && screenHeight <= 720)
            {
                return 50;
            }
            else
            {
                return 90;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobView> e)
        {
            base.OnElementChanged(e);

            // Only the first call builds the banner; later element changes keep the existing
            // control.
            if (Control == null)
            {
                var adView = new AdView(Context);
                adView.AdSize = AdSize.SmartBanner;
                adView.AdUnitId = e.NewElement.AdUnitId ?? DebugAdmobID;
                adView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                var adParams = new AdRequest.Builder();

                // Reserves the banner's height in the Forms layout, using the bands from
                // GetSmartBannerDpHeight.
                e.NewElement.HeightRequest = GetSmartBannerDpHeight();

                adView.LoadAd(adParams.Build());

                SetNativeControl(adView);
            }
        }
    }
}
