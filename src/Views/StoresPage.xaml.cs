/*
 * Code-behind for a store list page whose selection and tap handlers both pop navigation back to
 * the root page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UAEOffersApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StoresPage : ContentPage
	{
		public StoresPage ()
		{
			InitializeComponent ();
		}

		async void StoresList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (StoreList.SelectedItem == null)
				return;

			await this.Navigation.PopToRootAsync();

			// Clearing the selection raises this handler again, which the null check ends early,
			// and lets the same store be picked again.
			StoreList.SelectedItem = null;
		}

        async void StoreList_OnFlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            await this.Navigation.PopToRootAsync();
        }
    }
}
