/*
 * Helpers for AdMob interstitials. One creates an ad bound to a unit ID; the other starts loading
 * it with a default request and returns the same ad so calls can be chained.
 */
using Android.Content;
using Android.Gms.Ads;

namespace UAEOffersApp.Droid
{
   public static class AdWrapper
    {
        public static InterstitialAd ConstructFullPageAd(Context con, string UnitID)
        {
            return new InterstitialAd(con)
            {
                AdUnitId = UnitID
            };
        }

        public static InterstitialAd CustomBuild(this InterstitialAd ad)
        {
            var adRequestBuilder = new AdRequest.Builder();
            ad.LoadAd(adRequestBuilder.Build());
            return ad;
        }
}
}
