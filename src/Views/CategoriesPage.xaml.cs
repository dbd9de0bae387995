/*
 * Shows the category list bound to the locator's category view model. Choosing a category, by
 * selection or tap, pops back to the root page and hands that category to the main view model's
 * filter.
 */
using System;
using System.ComponentModel;
using UAEOffersApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UAEOffersApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesPage : ContentPage
    {
        public CategoriesPage()
        {
            InitializeComponent();

            BindingContext = App.Locator.CategoryPageVm;
        }
        
        private async void CategoryList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with nothing selected, so that
            // pass is skipped.
            if (CategoryList.SelectedItem == null)
            {
                return;
            }

            await Navigation.PopToRootAsync();
            App.Locator.Main.InitializeCategoryFilter(CategoryList.SelectedItem as Category);
            // Resetting the selection lets the same category be chosen again later.
            CategoryList.SelectedItem = null;

        }

        private async void CategoryList_OnFlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            await Navigation.PopToRootAsync();
            App.Locator.Main.InitializeCategoryFilter(e.Item as Category);
        }
    }
}
