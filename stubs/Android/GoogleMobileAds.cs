// Stand-in for Google Mobile Ads (Android.Gms.Ads): no ad server is reached; a load succeeds at once
// and what would be shown is printed as [banner] or [interstitial].
using System;
using Android.Content;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static string AppId { get; private set; }

        public static void Initialize(Context context, string applicationCode) => AppId = applicationCode;
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize("BANNER");
        public static readonly AdSize SmartBanner = new AdSize("SMART_BANNER");

        readonly string name;
        AdSize(string name) { this.name = name; }
        public override string ToString() => name;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdListener
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdClosed() { }
        public virtual void OnAdOpened() { }
    }

    public class AdView : Android.Views.View
    {
        public AdView(Context context) : base(context) { }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }

        public void LoadAd(AdRequest request)
        {
            if (AdSize == null || string.IsNullOrEmpty(AdUnitId))
                throw new InvalidOperationException("The ad size and ad unit ID must be set before loadAd is called.");
            Console.WriteLine($"[banner] {AdUnitId} {AdSize}");
        }
    }

    public class InterstitialAd
    {
        public InterstitialAd(Context context) { }

        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }

        /// <summary>The ad arrives on the main thread, after the call returns, as the SDK's callback does.</summary>
        public void LoadAd(AdRequest request)
        {
            if (string.IsNullOrEmpty(AdUnitId))
                throw new InvalidOperationException("The ad unit ID must be set on InterstitialAd before loadAd is called.");
            // A load here always succeeds and makes no network request; the SDK can instead report
            // a failure through the listener.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                IsLoaded = true;
                AdListener?.OnAdLoaded();
            });
        }

        public void Show()
        {
            if (!IsLoaded)
                return;
            Console.WriteLine($"[interstitial] {AdUnitId}");
            IsLoaded = false;
            // This stub never calls OnAdClosed, while the SDK calls it when the user dismisses the
            // ad.
            AdListener?.OnAdOpened();
        }
    }
}
