/*
 * Row view model for a partner coupon. It derives a coupon mode from the coupon's authentication
 * and coupon-book flags, and exposes the coupon's code, barcode, image URL and a localized
 * validity range. The buy flag and shared action command let the view choose between prompting a
 * purchase and acting on the coupon.
 */
using Amp.Forms.Commands;
using Amp.Forms.ViewModels;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;
using ZalraLin.Localization;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class PartnerCouponItemViewModel : AmpNotifyPropertyChanged
    {

        #region Fields

        private PartnerCoupon _partnerCoupon;
        private CouponMode _couponMode;
        private AsyncCommand _couponActionCommand;

        private string _bookPrice = string.Empty;

        #endregion

        #region Constructor

        public PartnerCouponItemViewModel(PartnerCoupon partnerCoupon, AsyncCommand couponActionCommand, string bookPrice)
        {
            PartnerCoupon = partnerCoupon;
            // Must run after PartnerCoupon is assigned, because it reads _partnerCoupon.
            // Unauthenticated gives None, authenticated without a coupon book gives Buy, and
            // otherwise Download.
            CouponMode = !partnerCoupon.IsAuthenticated ? CouponMode.None : !_partnerCoupon.HasCouponBook ? CouponMode.Buy : CouponMode.Download;

            BookPrice = bookPrice;

            CouponActionCommand = couponActionCommand;
        }

        #endregion

        #region Properties

        public PartnerCoupon PartnerCoupon
        {
            get => _partnerCoupon;
            set => SetProperty(ref _partnerCoupon, value);
        }

        public string CouponBarcode => _partnerCoupon.BarcodeImage;

        public string CouponCode => _partnerCoupon.Code;

        public string Description => _partnerCoupon.Description;

        public string CouponTitle => _partnerCoupon.Title;

        /// <summary>
        /// Null when the coupon has no image; otherwise the path is expanded against the base
        /// address.
        /// </summary>
        public string CouponImageUrl => _partnerCoupon.ImageUrl?.GetUrlWithBaseAddress();

        /// <summary>
        /// Both dates use the current culture's short date format before filling the localized
        /// range template.
        /// </summary>
        public string CouponDate => string.Format(Master.partnercoupon_date, _partnerCoupon.BeginDate.ToShortDateString(), _partnerCoupon.EndDate.ToShortDateString());

        public bool ShouldBuyCouponBook => CouponMode == CouponMode.Buy;

        public string BookPrice
        {
            get => _bookPrice;
            set => SetProperty(ref _bookPrice, value);
        }

        public CouponMode CouponMode
        {
            get => _couponMode;
            set => SetProperty(ref _couponMode, value);
        }

        public AsyncCommand CouponActionCommand
        {
            get => _couponActionCommand;
            set => SetProperty(ref _couponActionCommand, value);
        }

        #endregion

    }
}
