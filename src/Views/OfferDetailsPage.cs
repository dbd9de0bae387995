/*
 * Shows the details view model's selected offer as an HTML page in a web view by filling an
 * embedded text template with the offer's fields, and adds a share toolbar button. Links tapped
 * inside that page are intercepted: two marker URLs pop back to the root page, one of them also
 * applying a category filter, and any other URL opens outside the app. The web view's navigation
 * events set and clear the view model's busy flag.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UAEOffersApp.Common;
using UAEOffersApp.Converters;
using Xamarin.Forms;

namespace UAEOffersApp.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation (Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class OfferDetailsPage : Xamarin.Forms.ContentPage
    {
        public OfferDetailsPage ()
        {
            InitializeComponent ();
            // LoadWebview reads SelectedOffer, so the offer must be chosen on the view model
            // before this page is constructed.
            BindingContext = App.Locator.OfferDetailsVm;
            LoadWebview ();

            var shareItem = new ToolbarItem
            {
                Command = App.Locator.OfferDetailsVm.ShareCommand,
                Icon = "share.png",
                Priority = 0,
                Order = ToolbarItemOrder.Primary
            };
            ToolbarItems.Add (shareItem);

            App.Locator.OfferDetailsVm.InitializeAd ();
        }

        protected override bool OnBackButtonPressed ()
        {
            return base.OnBackButtonPressed ();
        }

        private void LoadWebview ()
        {
            string resourceName = "UAEOffersApp.Droid.Resources.webviewtemplate.txt";
            Assembly assembly = typeof(OfferDetailsPage).GetTypeInfo ().Assembly;

            string template;
            // A resource name that does not match an embedded resource leaves a null stream, and
            // the StreamReader constructor then throws.
            using (var reader = new StreamReader (assembly.GetManifestResourceStream (resourceName)))
            {
                template = reader.ReadToEnd ();
            }

            var offer = App.Locator.OfferDetailsVm.SelectedOffer;
            // Any query string is replaced with a width parameter: "a.jpg?x=1" becomes "a.jpg?w="
            // plus ImageResizeString, while a URL without "?" is used unchanged.
            int queryIndex = offer.FeaturedImage.LastIndexOf ("?");
            string imageUrl = string.Empty;

            int screenWidth = Convert.ToInt32 (Application.Current.MainPage.Width);
            // The image height is 65% of the page width, so a width of 400 gives 260.
            int imageHeight = Convert.ToInt32 (screenWidth * 0.65);

            if (queryIndex != -1)
            {
                imageUrl = offer.FeaturedImage.Substring (0, queryIndex);
                imageUrl = imageUrl + "?w=" + Constants.ImageResizeString;
            }
            else
            {
                imageUrl = offer.FeaturedImage;
            }

            // The template's placeholders {0} to {7} follow this argument order, and any literal
            // braces in it must be doubled for string.Format.
            string html = string.Format (template,
                offer.Title,
                offer.Category == null ? "" : offer.CategoryDisplayText,
                DateToStringConverter.ConvertDate (offer.PublishedDate),
                offer.Content,
                offer.CategoryDisplayText,
                imageUrl,
                offer.AuthorName,
                imageHeight);

            var source = new HtmlWebViewSource { Html = html };
            OfferWebview.Source = source;
            base.OnAppearing ();
        }

        private void ViewDeal_OnClicked (object sender, EventArgs e)
        {
            Device.OpenUri (new Uri (App.Locator.OfferDetailsVm.SelectedOffer.OfferLink));
        }

        private void OfferWebview_OnNavigated (object sender, WebNavigatedEventArgs e)
        {
            App.Locator.OfferDetailsVm.IsBusy = false;
        }

        private async void OfferWebview_OnNavigating (object sender, WebNavigatingEventArgs e)
        {
            // The markers are checked in order, so a URL containing both takes the store branch.
            if (e.Url.Contains ("storenavigation"))
            {
                e.Cancel = true;
                await Navigation.PopToRootAsync ();
            }
            else if (e.Url.Contains ("categorynavigation"))
            {
                e.Cancel = true;
                await Navigation.PopToRootAsync ();

                var offer = App.Locator.OfferDetailsVm.SelectedOffer;
                var category = App.Locator.OfferDetailsVm.SelectedOffer.Category;
                if (offer.CategoryIds.Count == 0)
                    return;

                // Only the first category id not on the ignore list is looked up; if every id is
                // ignored, the offer's own Category is kept.
                foreach (var categoryId in offer.CategoryIds.Where (item => !Constants.CategoryIgnoreList.Contains (item)))
                {
                    category = App.Locator.CategoryPageVm.Categories.FirstOrDefault (item => item.Id == categoryId);
                    break;
                }

                if (category != null)
                    App.Locator.Main.InitializeCategoryFilter (category);
            }
            else
            {
                // Cancelling stops the page from loading inside the view, and the return skips
                // setting the busy flag.
                e.Cancel = true;
                Device.OpenUri (new Uri (e.Url));
                return;
            }

            // Cleared again by OfferWebview_OnNavigated when navigation completes.
            App.Locator.OfferDetailsVm.IsBusy = true;
        }
    }
}
