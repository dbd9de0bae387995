/*
 * Code-behind for a page that shows the app's version and opens fixed web addresses from its
 * buttons; InitializeComponent must run first, because VersionText exists only after the XAML is
 * loaded.
 */
using System;
using UAEOffersApp.Helpers;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace UAEOffersApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            // Set once at construction, so later changes to VersionName won't show.
            VersionText.Text = RequestHelper.VersionName;
        }

        /// <summary>
        /// Each handler passes a fixed address to Device.OpenUri, which opens it outside the app.
        /// </summary>
        private void Facebook_OnClicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.facebook.com/SportsPortalPage/"));
        }

        private void Instagram_OnClicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.instagram.com/sportsportalpage/"));
        }

        private void Twitter_OnClicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://twitter.com/sportsportalpage"));
        }

        private void Website_OnClicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("http://www.sportsportal.example/"));
        }
    }
}
