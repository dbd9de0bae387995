/*
 * Holds an observable collection of location tags for a page to bind to; this class never adds
 * items itself.
 */
using System.Collections.ObjectModel;
using UAEOffersApp.Common;
using UAEOffersApp.Helpers;
using Xamarin.Forms;

namespace UAEOffersApp.ViewModels
{
   public class LocationsPageViewModel
   {
       ObservableCollection<Tag> locations = new ObservableCollection<Tag>();

       public ObservableCollection<Tag> Locations => locations;
    }
}
