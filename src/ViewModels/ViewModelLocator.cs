namespace UAEOffersApp.ViewModels
{
    /// <summary>
    /// Holds the one instance of each view model that the pages share.
    /// </summary>
    public class ViewModelLocator
    {
        public MainViewModel Main { get; } = new MainViewModel();

        public CategoryPageViewModel CategoryPageVm { get; } = new CategoryPageViewModel();

        public OfferDetailsPageViewModel OfferDetailsVm { get; } = new OfferDetailsPageViewModel();
    }
}
