/*
 * Shared base that gives the app's view models MvvmLight property-change notification.
 */
using GalaSoft.MvvmLight;

namespace UAEOffersApp.ViewModels
{
    public class BaseViewModel : ViewModelBase
    {
        public BaseViewModel()
        {
        }
    }
}
