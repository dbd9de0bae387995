/*
 * Acts as the master-detail shell for the app. Selecting the menu item with id -1 refreshes the
 * home view model and pops the detail stack back to its root. Any other item creates an instance
 * of its target page type and pushes it. Popping an offer-details page shows a full-screen ad
 * through its view model, and an exit confirmation dialog is also available.
 */
using System;
using System.Threading.Tasks;
using UAEOffersApp.Model;
using UAEOffersApp.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UAEOffersApp
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class RootPage : MasterDetailPage
    {
        public Action CustomBackButtonAction { get; set; }

        private bool _canClose = true;

        public RootPage ()
		{
            InitializeComponent ();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            
            (this.Detail as NavigationPage).Popped += RootPage_Popped;
        }

       

        private void RootPage_Popped(object sender, NavigationEventArgs e)
        {
            if(e.Page is OfferDetailsPage)
            {
                App.Locator.OfferDetailsVm.ShowFullScreenAd();
            }
        }

        /// <summary>
        /// Returns false when the user confirms the exit and true otherwise, so true means the app
        /// stays open.
        /// </summary>
        public  async Task<bool> CustomBackButtonActionMethod()
        {
            if (await DisplayAlert("Fanport", "Do you really want to exit?", "Yes", "No"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

     
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as RootPageMenuItem;

            if (item == null)
                return;

            if (item.Id == -1)
            {
                App.Locator.Main.RefreshHomePage();
                Detail.Navigation.PopToRootAsync();
            }
            else
            {
                // The item's TargetType needs a public parameterless constructor for
                // Activator.CreateInstance to build it.
                var page = (Page)Activator.CreateInstance(item.TargetType);
                Detail.Navigation.PushAsync(page);
            }
          
            // Closes the menu after either kind of navigation.
            IsPresented = false;

            // Clearing the selection lets the same item be chosen again, because ItemSelected
            // fires only when the selection changes.
            MasterPage.ListView.SelectedItem = null;
        }

        async void ShowExitDialog()
        {
            if (await DisplayAlert("Fanport", "Do you really want to exit?", "Yes", "No"))
            {
                _canClose = false;
                OnBackButtonPressed();
            }
        }
    }
}
