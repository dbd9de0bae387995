/*
 * A Xamarin.Forms View subclass that adds no members of its own.
 */
using UAEOffersApp.ViewModels;
using Xamarin.Forms;

namespace UAEOffersApp.Controls
{
    public class OfferDetailsBannerAdView : View
    {
    }
}
