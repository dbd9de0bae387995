/*
 * Backs the offer details page. It holds the selected post, builds share text from it and paces
 * full-screen ads. Sharing and ad display are requested through MessagingCenter messages for a
 * subscriber to carry out.
 */
using GalaSoft.MvvmLight.Command;
using System.Text;
using System.Windows.Input;
using UAEOffersApp.Common;
using Xamarin.Forms;

namespace UAEOffersApp.ViewModels
{
    public class OfferDetailsPageViewModel : BaseViewModel
    {
        #region Private Fields
        private Post _selectedOffer;
        private bool isBusy;

        private RelayCommand _shareCommand;
        #endregion

        #region Public Properties

        public Post SelectedOffer
        {
            get => _selectedOffer; set
            {
                _selectedOffer = value;
                RaisePropertyChanged();
            }
        }
        public bool IsBusy { get => isBusy; set { isBusy = value; RaisePropertyChanged(); } }

        #endregion

        #region Commands

        public ICommand ShareCommand
        {
            // Built once and cached. It reads SelectedOffer's Title and Link when run, so an offer
            // must be set first.
            get => _shareCommand ?? (_shareCommand = new RelayCommand(() =>
            {
                var shareBuilder = new StringBuilder();
                shareBuilder.AppendLine(SelectedOffer.Title);
                shareBuilder.AppendLine(SelectedOffer.Link);
                shareBuilder.Append("\n-----\nDownload Minonex App from Playstore \nhttps://play.google.com/store/apps/details?id=com.minonex.fpapp");

                MessagingCenter.Send(this, "InvokeShare", shareBuilder.ToString());

            }));
        }

        #endregion

        #region AD handling
        private bool canShowAd;
        private int adCounter = 1;
        private int adTrigger =5;
        /// <summary>
        /// Shows at most one ad each time InitializeAd arms it, because the flag is cleared after
        /// sending.
        /// </summary>
        public void ShowFullScreenAd()
        {
            if (canShowAd)
            {
                MessagingCenter.Send(this, "FullScreenAd", "");
                canShowAd = false;
            }
        }
        /// <summary>
        /// adCounter starts at 1, so calls raise it to 2, 3, 4 and then 5. The fourth call reaches
        /// adTrigger, arms the ad, resets the counter to 0 and requests an ad load. After that,
        /// every fifth call arms an ad.
        /// </summary>
        public void InitializeAd()
        {
            adCounter++;
            if (adCounter < adTrigger)
            {
                canShowAd = false;
                return;
            }
            canShowAd = true;
            adCounter =0;
            MessagingCenter.Send(this, "InitializeFullScreenAd", "");
        }
        #endregion
    }
}
