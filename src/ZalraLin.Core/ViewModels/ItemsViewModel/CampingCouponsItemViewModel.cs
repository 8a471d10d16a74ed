/*
 * List-row view model for a camping with its coupons collection. It exposes name, city, coupon
 * count and a distance string computed from the camping's coordinates and the current position.
 */
using Amp.Forms.ViewModels;
using ZalraLin.Client.Models;
using ZalraLin.Core.Helpers;
using Xamarin.Essentials;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class CampingCouponsItemViewModel : AmpNotifyPropertyChanged
    {

        #region Fields

        private CampingCoupons _camping;
        private Location _position;

        #endregion

        #region Constructor

        public CampingCouponsItemViewModel(CampingCoupons camping, Location position)
        {
            Camping = camping;
            Position = position;
        }

        #endregion

        #region Properties

        public CampingCoupons Camping
        {
            get => _camping;
            set => SetProperty(ref _camping, value);
        }

        /// <summary>
        /// Read-only projections read _camping directly, so Camping must be non-null before they
        /// are bound.
        /// </summary>
        public string City => _camping.City;

        public string Url => null;

        public string Name => _camping.Name;

        /// <summary>
        /// A null Coupons list counts as zero, so HasCoupons is then false.
        /// </summary>
        public int CouponsCount => _camping.Coupons?.Count ?? 0;

        public bool HasCoupons => (_camping.Coupons?.Count ?? 0) > 0;

        public string Distance => DistanceHelper.GetDistanceString(_camping.Latitude, _camping.Longitude, _position);

        public Location Position
        {
            get => _position;
            set
            {
                // Distance depends on the position, so its change is raised along with Position.
                SetProperty(ref _position, value);
                RaisePropertyChanged(() => Distance);
            }
        }

        #endregion

    }
}
