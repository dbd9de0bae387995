/*
 * Binds the page to the shared main view model and listens for string messages. When the message
 * is "network", it shows a connectivity alert on the UI thread. Each time the page appears, it
 * checks App.NotificationInfo. If a post id is waiting there, the page fetches that post, makes it
 * the selected offer, and pushes the details page.
 */
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using UAEOffersApp.Helpers;
using UAEOffersApp.ViewModels;
using UAEOffersApp.Views;
using Xamarin.Forms;


namespace UAEOffersApp
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();

            this.BindingContext = App.Locator.Main;
            
            Messenger.Default.Register<string>(this, OnNotification);
        }

     
        void OnNotification(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (message == "network")
                {
                    DisplayAlert("Alert", "Please make sure you are connected to the internet and try again.", "OK");
                }                
            });
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            var app = Xamarin.Forms.Application.Current as App;
            if (!string.IsNullOrEmpty(app.NotificationInfo))
            {
                LoadNotificationPostAsync(app.NotificationInfo);
                // Cleared right after the load starts, so a later appearance does not open the
                // same post again.
                app.NotificationInfo = "";
            }
        }

        public async void LoadNotificationPostAsync(string postId)
        {
            // Fetches posts for the given id; if none come back, the method returns without
            // navigating.
            var posts = await RequestHelper.GetPosts(1, null, postId);
            if (!posts.Any())
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {

                if (!posts.Any())
                {
                    return;
                }
                // The category reference is set before the details view model and page use the
                // offer.
                posts.First().SetCategoryReference();
                App.Locator.OfferDetailsVm.SelectedOffer = posts.First();
                Navigation.PushAsync(new OfferDetailsPage());
            });
        }
    }
}
