/*
 * Builds the master pane of the root page: a list with three entries, Home, Categories and About,
 * exposed as the public ListView property. Home has no TargetType; the other two name
 * CategoriesPage and AboutPage.
 */
using UAEOffersApp.Model;
using UAEOffersApp.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UAEOffersApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPageMaster : ContentPage
    {
        public ListView ListView => MenuItemsListView;

        public RootPageMaster()
        {
            InitializeComponent();
            // Id -1 is the home entry that RootPage handles without pushing a page.
            MenuItemsListView.ItemsSource = new[]
            {
                new RootPageMenuItem { Id = -1, Title = "Home" },
                new RootPageMenuItem { Id = 1, Title = "Categories", TargetType = typeof(CategoriesPage) },
                new RootPageMenuItem { Id = 2, Title = "About", TargetType = typeof(AboutPage) }
            };
        }
    }
}
