/*
 * Shows the shared AdControlView on Android as a Google Mobile Ads AdView of the standard fixed
 * Banner size. The assembly attribute registers the renderer, OnElementChanged supplies the native
 * view, and CreateNativeAdControl builds it once, sets its size and unit id, and starts loading an
 * ad.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Views;
using UAEOffersApp.Controls;
using UAEOffersApp.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdControlView), typeof(BannerAdViewRenderer))]
namespace UAEOffersApp.Droid
{
    public class BannerAdViewRenderer : ViewRenderer<AdControlView, AdView>
    {
        string adUnitId = string.Empty;
        AdView adView;
        AdSize adSize = AdSize.Banner;

        AdView CreateNativeAdControl()
        {
            // Returning the cached view means a second call never builds or loads another ad.
            if (adView != null)
                return adView;

            adUnitId = "YOUR_BANNER_AD_UNIT_ID";

            // This control view will show a banner ad
            adView = new AdView(Xamarin.Forms.Forms.Context);
            adView.AdSize = adSize;
            adView.AdUnitId = adUnitId;

            var requestbuilder = new AdRequest.Builder();

            var layoutParams = new global::Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);
            adView.LayoutParameters = layoutParams;
            adView.LoadAd(requestbuilder.Build());

            return adView;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdControlView> e)
        {
            base.OnElementChanged(e);

            // Control stays null until SetNativeControl runs, so the view is created and set only
            // once for this renderer.
            if (Control == null)
            {
                var nativeAdView = CreateNativeAdControl();
                SetNativeControl(nativeAdView);
            }
        }
    }
}
