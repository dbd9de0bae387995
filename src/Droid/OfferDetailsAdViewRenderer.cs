/*
 * Shows OfferDetailsBannerAdView on Android as a Google Mobile Ads AdView using the SmartBanner
 * size. OnElementChanged supplies the native view while Control is unset, and
 * CreateNativeAdControl builds and caches it in adView. It then sets the size and unit id, gives
 * it wrap-content layout parameters, and requests an ad with no extra targeting.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Views;
using UAEOffersApp.Controls;
using UAEOffersApp.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(OfferDetailsBannerAdView), typeof(OfferDetailsAdViewRenderer))]
namespace UAEOffersApp.Droid
{
    public class OfferDetailsAdViewRenderer : ViewRenderer<OfferDetailsBannerAdView, AdView>
    {
        string adUnitId = string.Empty;
        AdView adView;
        /// <summary>
        /// SmartBanner lets the ad's width follow the screen width.
        /// </summary>
        AdSize adSize = AdSize.SmartBanner;

        AdView CreateNativeAdControl()
        {
            if (adView != null)
                return adView;

            adUnitId = "YOUR_OFFER_DETAILS_AD_UNIT_ID";

            // This control view will show a banner ad
            adView = new AdView(Xamarin.Forms.Forms.Context);
            adView.AdSize = adSize;
            adView.AdUnitId = adUnitId;

            var requestbuilder = new AdRequest.Builder();

            var layoutParams = new global::Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);
            adView.LayoutParameters = layoutParams;
            // Size and unit id are assigned before LoadAd because an AdView needs both before it
            // can make a request.
            adView.LoadAd(requestbuilder.Build());

            return adView;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<OfferDetailsBannerAdView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                var nativeAdView = CreateNativeAdControl();
                SetNativeControl(nativeAdView);
            }
        }
    }
}
