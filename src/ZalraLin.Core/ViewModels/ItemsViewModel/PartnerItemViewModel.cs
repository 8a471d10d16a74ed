/*
 * Row view model that wraps a partner and exposes its company logo as a full URL.
 */
using Amp.Forms.ViewModels;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class PartnerItemViewModel : AmpNotifyPropertyChanged
    {

        #region Fields

        private string _url;
        
        #endregion

        #region Properties

        public Partner Partner { get; set; }

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        #endregion

        #region Constructor

        public PartnerItemViewModel(Partner partner)
        {
            Partner = partner;
            // A null logo path leaves Url null instead of building an address.
            Url = partner.CompanyLogoUrl?.GetUrlWithBaseAddress();
        }

        #endregion

    }
}
