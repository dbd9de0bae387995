/*
 * A CachedImage that keeps images cached for two days and downsamples them to the size of the
 * view.
 */
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;

namespace UAEOffersApp.Controls
{
    public class OfferImage : CachedImage
    {
        public OfferImage()
        {
           this.CacheDuration = TimeSpan.FromDays(2);
            FixedOnMeasureBehavior = true;
            DownsampleToViewSize = true;
        }
    }
}
