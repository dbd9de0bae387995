/*
 * Shows a list of offers, opens a details page for a tapped offer and logs the visit, and asks the
 * main view model for more offers as the list nears its end.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UAEOffersApp.ViewModels;
using UAEOffersApp.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UAEOffersApp.Helpers;

namespace UAEOffersApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferListingView : Grid
    {
        public OfferListingView()
        {
            InitializeComponent();
            OfferList.ItemAppearing += OfferList_ItemAppearing;
            OfferList.ItemDisappearing -= OfferList_ItemAppearing;
        }



        void OfferList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with nothing selected, and this
            // check ends that pass.
            if (OfferList.SelectedItem == null) return;

            App.Locator.OfferDetailsVm.SelectedOffer = OfferList.SelectedItem as Post;

            Navigation.PushAsync(new OfferDetailsPage());

            OfferList.SelectedItem = null;
            // Reads the link from the stored offer because the list selection has already been
            // cleared.
            Uri uri = new Uri(App.Locator.OfferDetailsVm.SelectedOffer.Link);

            App.Locator.Main.SendEvent("Offer-Details", uri.PathAndQuery);
        }



        void OfferList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = OfferList.ItemsSource as System.Collections.IList;
            // Fetches when the list holds five or fewer items, or when the second-to-last item
            // appears; with 20 items, that is index 18.
            if (items == null || items.Count > 5 && e.Item != items[items.Count - 2]) return;

            App.Locator.Main.FetchNextPage();
        }
    }
}
