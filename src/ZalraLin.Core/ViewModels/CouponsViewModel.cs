/*
 * Lists a camping's coupons as item view models and downloads one when its action command runs.
 * OnPrepare stores the coupons; OnStart works out the user's coupon mode, loads the book price and
 * current campaign, then wraps each coupon with the shared command, mode, season and price. A
 * download asks the server for that coupon with the cached email, marks the item downloaded with
 * the returned redeem id and the profile's name, and broadcasts DownloadedCouponMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Amp.Forms.Commands;
using Xamarin.Forms;
using ZalraLin.Client.Extensions;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;

namespace ZalraLin.Core.ViewModels
{
    // The coupons of one camping; a coupon is downloaded to the user's coupons.
    public class CouponsViewModel : BaseViewModel<(List<CouponWithRedeem> Coupons, BaseCamping Camping)>
    {
        private List<CouponWithRedeem> _couponsWithRedeem;
        private ObservableCollection<CouponItemViewModel> _coupons;
        private AsyncCommand<CouponItemViewModel> _couponActionCommand;

        public ObservableCollection<CouponItemViewModel> Coupons
        {
            get => _coupons;
            set => SetProperty(ref _coupons, value);
        }

        public AsyncCommand<CouponItemViewModel> CouponActionCommand => _couponActionCommand ??
            (_couponActionCommand = new AsyncCommand<CouponItemViewModel>(DownloadCoupon));

        public override void OnPrepare((List<CouponWithRedeem> Coupons, BaseCamping Camping) parameter)
        {
            _couponsWithRedeem = parameter.Coupons;
        }

        public override async Task OnStart()
        {
            await LoadCoupons().WithProgress();
        }

        private async Task LoadCoupons()
        {
            await CalculateUserMode(GuestModeService.IsGuestMode);

            var priceResult = await Client.GetPrice();
            // A failed price load gives an empty price string rather than an alert.
            var price = priceResult.IsSuccessful ? priceResult.Payload.Price.ToString("N2", CultureInfo.CurrentCulture) : string.Empty;
            var campaignResult = await Client.GetCurrentCampaign();
            // The season falls back to the current four-digit year when the campaign call fails or
            // returns null.
            var season = (campaignResult.IsSuccessful ? campaignResult.Payload : null) ?? DateTime.Now.ToString("yyyy");

            Coupons = new ObservableCollection<CouponItemViewModel>(_couponsWithRedeem.Safe()
                .Select(coupon => new CouponItemViewModel(coupon, CouponActionCommand, CouponMode, season, price)));
        }

        private async Task DownloadCoupon(CouponItemViewModel item)
        {
            var couponId = item.CouponWithRedeem.Coupon.Id;
            // Null when no email is cached under UserEmail; the request is still sent.
            var email = await CacheService.Get("UserEmail", (string)null);
            var result = await Client.DownloadCoupons(new[] { couponId }, email).WithProgress();
            if (await result.CheckIsNotConnectedAndDisplayError())
            {
                return;
            }

            // Only the entry for the requested coupon id counts; a successful reply without it
            // still shows the generic error.
            var downloaded = result.Payload.Safe().FirstOrDefault(coupon => coupon.CouponId == couponId);
            if (!result.IsSuccessful || downloaded == null)
            {
                await UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title);
                return;
            }

            var profile = await Client.GetCurrentProfile();
            item.SetDownloadedCoupon(downloaded.RedeemCouponId, email, profile.Payload?.FullName);
            MessagingCenter.Send(this, "DownloadedCouponMessage");
        }
    }
}
