/*
 * Row view model for one coupon and its optional redemption record. Display state is derived from
 * the Redeem object: downloaded means a download date without a redeem date, and redeemed means a
 * redeem date is set. SetDownloadedCoupon attaches a fresh Redeem after a download and raises the
 * dependent properties. CouponMode and BookPrice drive the buy prompt, and the shared action
 * command is supplied by the owning view.
 */
using Amp.Forms.ViewModels;
using ZalraLin.Client.Models;
using System;
using System.Windows.Input;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class CouponItemViewModel : AmpNotifyPropertyChanged
    {

        #region Fields

        private CouponWithRedeem _couponWithRedeem;
        private ICommand _couponActionCommand;
        private CouponMode _couponMode;

        /// <summary>
        /// Fallback season label used when the redemption carries no season.
        /// </summary>
        private string _season;
        private string _bookPrice = string.Empty;

        #endregion

        #region Constructor

        public CouponItemViewModel(CouponWithRedeem couponWithRedeem, ICommand couponActionCommand, CouponMode couponMode, string season, string bookPrice)
        {
            CouponWithRedeem = couponWithRedeem;
            CouponActionCommand = couponActionCommand;
            CouponMode = couponMode;
            _season = season;
            BookPrice = bookPrice;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Records a download locally by replacing any existing Redeem. It has no redeem date, so
        /// IsCouponDownloaded becomes true and IsCouponRedeemed false. The coupon id comes from the
        /// wrapped coupon, so CouponWithRedeem must already be set.
        /// </summary>
        public void SetDownloadedCoupon(string redeemCouponId, string email, string fullName)
        {
            CouponWithRedeem.Redeem = new Redeem
            {
                Id = redeemCouponId,
                DownloadedDate = DateTime.Now,
                UserEmail = email,
                FullName = fullName,
                CouponId = _couponWithRedeem.Coupon.Id
            };

            // Raised by hand because these getters are computed from Redeem and nothing else
            // notifies the view.
            RaisePropertyChanged(() => RedeemCouponId);
            RaisePropertyChanged(() => IsCouponDownloaded);
            RaisePropertyChanged(() => FullName);
            RaisePropertyChanged(() => Season);
        }

        #endregion

        #region Properties

        public CouponWithRedeem CouponWithRedeem
        {
            get => _couponWithRedeem;
            // Every derived property reads _couponWithRedeem, so replacing it raises all of them.
            set
            {
                _couponWithRedeem = value;
                RaisePropertyChanged("CouponWithRedeem");
                RaisePropertyChanged(() => RedeemCouponId);
                RaisePropertyChanged(() => IsCouponRedeemed);
                RaisePropertyChanged(() => IsCouponDownloaded);
                RaisePropertyChanged(() => FullName);
                RaisePropertyChanged(() => CouponTitle);
                RaisePropertyChanged(() => CouponImageUrl);
                RaisePropertyChanged(() => CouponRestrictions);
                RaisePropertyChanged(() => Season);
                RaisePropertyChanged(() => ShouldBuyCouponBook);
            }
        }

        public string RedeemCouponId => _couponWithRedeem.Redeem?.Id;

        public string CouponTitle => _couponWithRedeem.Coupon.Name;

        public string CouponImageUrl => _couponWithRedeem.Coupon.ImageUrl;

        public string[] CouponRestrictions => _couponWithRedeem.Coupon.Restrictions;

        /// <summary>
        /// Only the Buy mode asks the user to buy a coupon book.
        /// </summary>
        public bool ShouldBuyCouponBook => CouponMode == CouponMode.Buy;

        /// <summary>
        /// A missing Redeem or an unset RedeemDate both give false.
        /// </summary>
        public bool IsCouponRedeemed => _couponWithRedeem.Redeem?.RedeemDate == null ? false : true;

        /// <summary>
        /// True only for a download that has not been redeemed: a DownloadedDate is set and
        /// RedeemDate is null.
        /// </summary>
        public bool IsCouponDownloaded => (_couponWithRedeem.Redeem?.DownloadedDate == null) ? false : _couponWithRedeem.Redeem?.RedeemDate == null;

        public string FullName => _couponWithRedeem.Redeem?.FullName;

        /// <summary>
        /// A missing Redeem or a season of 0 falls back to the constructor's season string; a
        /// season of 5 would show "5".
        /// </summary>
        public string Season => (_couponWithRedeem.Redeem?.Season ?? 0) == 0 ? _season : _couponWithRedeem.Redeem.Season.ToString();

        public string BookPrice
        {
            get => _bookPrice;
            set
            {
                _bookPrice = value;
                RaisePropertyChanged("BookPrice");
            }
        }

        public ICommand CouponActionCommand
        {
            get => _couponActionCommand;
            set
            {
                _couponActionCommand = value;
                RaisePropertyChanged("CouponActionCommand");
            }
        }

        public CouponMode CouponMode
        {
            get => _couponMode;
            set
            {
                _couponMode = value;
                RaisePropertyChanged("CouponMode");
            }
        }

        #endregion

    }
}
