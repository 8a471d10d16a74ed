/*
 * List-row view model for a camping summary. It exposes the camping's display fields, an image URL
 * built against the base address, and a distance from the user's position that is recomputed
 * whenever Position is set.
 */
using Amp.Forms.ViewModels;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.Helpers;
using Xamarin.Essentials;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class CampingItemViewModel : AmpNotifyPropertyChanged
    {

        #region Fields

        private Camping _camping;
        private Location _position;

        #endregion

        #region Constructor

        public CampingItemViewModel(Camping camping, Location position)
        {
            Camping = camping;
            Position = position;
        }

        #endregion

        #region Properties

        public Camping Camping
        {
            get => _camping;
            set
            {
                _camping = value;
                RaisePropertyChanged("Camping");
            }
        }

        public string City => _camping.City;

        /// <summary>
        /// Null when the camping has no image path; otherwise the relative path is expanded by
        /// GetUrlWithBaseAddress.
        /// </summary>
        public string Url => _camping.ImagePath?.GetUrlWithBaseAddress();

        public string Name => _camping.Name;

        /// <summary>
        /// Uses the server-provided count, not a coupon list.
        /// </summary>
        public int CouponsCount => _camping.CouponsCount;

        public bool HasCoupons => _camping.CouponsCount > 0;

        public string Distance => DistanceHelper.GetDistanceString(_camping.Latitude, _camping.Longitude, _position);

        public Location Position
        {
            get => _position;
            set
            {
                // Distance is derived from the position, so both notifications are raised.
                _position = value;
                RaisePropertyChanged("Position");
                RaisePropertyChanged(() => Distance);
            }
        }

        #endregion

    }
}
