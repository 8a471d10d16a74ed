/*
 * Row view model for a last-minute offer. It passes through the offer's text fields and formats
 * the recipient name and end date with localized templates.
 */
using Amp.Forms.ViewModels;
using ZalraLin.Client.Models;
using ZalraLin.Localization;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class LastMinuteOfferItemViewModel : AmpNotifyPropertyChanged
    {

        #region Fields

        private LastMinuteOffer _lastMinuteOffer;
        private string _fullName;

        #endregion

        #region Constructor

        public LastMinuteOfferItemViewModel(LastMinuteOffer lastMinuteOffer, string fullName)
        {
            LastMinuteOffer = lastMinuteOffer;
            // The raw name is wrapped in the "offer for" template once here, so FullName holds
            // display text, not the bare name.
            FullName = string.Format(Master.lastminuteoffer_offer_for, fullName);
        }

        #endregion

        #region Properties

        public LastMinuteOffer LastMinuteOffer
        {
            get => _lastMinuteOffer;
            set => SetProperty(ref _lastMinuteOffer, value);
        }

        public string FullName
        {
            get => _fullName;
            set => SetProperty(ref _fullName, value);
        }

        /// <summary>
        /// Pass-through getters read _lastMinuteOffer, which the constructor sets first.
        /// </summary>
        public string City => _lastMinuteOffer.CampingCity;

        public string Title => _lastMinuteOffer.Title;

        public string CampingName => _lastMinuteOffer.CampingName;

        /// <summary>
        /// The end date is formatted by the localized expiry template, so the template decides its
        /// date format.
        /// </summary>
        public string EndDate => string.Format(Master.lastminuteoffers_expire, _lastMinuteOffer.EndDate);

        public string Description => _lastMinuteOffer.Description;

        public string ImageUrl => _lastMinuteOffer.ImageUrl;

        #endregion

    }
}
