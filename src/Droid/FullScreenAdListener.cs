/*
 * Adapts AdMob's AdListener callbacks to C# events. Each callback raises its event if anything is
 * subscribed, then calls the base method. Handlers accumulate, since every subscription adds to
 * the multicast event.
 */
using Android.Gms.Ads;

namespace UAEOffersApp.Droid
{
    public class FullScreenAdListener : AdListener
    {
        public delegate void AdLoadedEvent();
        public delegate void AdClosedEvent();
        public delegate void AdOpenedEvent();

        public event AdLoadedEvent AdLoaded;
        public event AdClosedEvent AdClosed;
        public event AdOpenedEvent AdOpened;

        public override void OnAdLoaded()
        {
            if (AdLoaded != null)
            {
                AdLoaded();
            }
            base.OnAdLoaded();
        }

        public override void OnAdClosed()
        {
            if (AdClosed != null)
            {
                AdClosed();
            }
            base.OnAdClosed();
        }

        public override void OnAdOpened()
        {
            if (AdOpened != null)
            {
                AdOpened();
            }

            base.OnAdOpened();
        }
    }
}
