/*
 * Code-behind for a XAML content page that only loads its compiled markup on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace UAEOffersApp.Views 
{	
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class LocationsPage : ContentPage
	{	

		public LocationsPage ()
		{
			// Builds the XAML-declared controls; named elements stay null until this call runs.
			InitializeComponent ();
		}
	}
}
