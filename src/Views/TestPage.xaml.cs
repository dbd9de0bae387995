/*
 * Page whose web view loads a fixed web address each time the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UAEOffersApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TestPage : ContentPage
	{
		public TestPage ()
		{
			InitializeComponent ();
		}

        protected override void OnAppearing()
        {
            var source = new UrlWebViewSource();
            source.Url = "http://offers.example/testpage.html";
            // The source is set on every appearance, so returning to this page reloads the
            // address.
            OfferWebview.Source = source;
            base.OnAppearing();
        }

    }
}
