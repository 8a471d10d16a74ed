/*
 * Holds the partner rows shown to the user and reloads them from the client. A reload happens on
 * pull-to-refresh and whenever either coupon book purchase view model publishes
 * "HasCouponBookMessage". In the message case, CalculateUserMode is awaited first. RefreshPartners
 * fetches partner coupons, returns on a not-connected result, shows a generic alert on failure,
 * and otherwise replaces the rows through SetPartners. The subscriptions made in the constructor
 * are removed in OnDestroy.
 */
using Acr.UserDialogs;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZalraLin.Client.Extensions;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.Messages;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalraLin.Core.ViewModels
{
    public class PartnersViewModel : BaseViewModel
    {
        private bool _isRefreshing;
        private AsyncCommand _navigateToPartnerDetailsCommand;
        private AsyncCommand _pullToRefreshCommand;
        private ObservableCollection<PartnerItemViewModel> _partners = new ObservableCollection<PartnerItemViewModel>();

        public PartnersViewModel()
        {
            // MessagingCenter matches on sender type, so each purchase view model needs its own
            // subscription. Each one must be mirrored in OnDestroy with the same types and message
            // name.
            MessagingCenter.Subscribe<CouponBookPurchaseViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage", async (sender, message) => await OnHasCouponbookChanged());
            MessagingCenter.Subscribe<CouponBookPurchasePreviewViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage", async (sender, message) => await OnHasCouponbookChanged());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            MessagingCenter.Unsubscribe<CouponBookPurchaseViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage");
            MessagingCenter.Unsubscribe<CouponBookPurchasePreviewViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage");
        }

        private async Task OnHasCouponbookChanged()
        {
            // CalculateUserMode is awaited before RefreshPartners, so the partner request starts
            // only after it completes.
            await CalculateUserMode(GuestModeService.IsGuestMode);
            await RefreshPartners();
        }

        /// <summary>
        /// Refills the existing ObservableCollection instead of assigning a new one, so bound views
        /// get a clear notification and then one add per item. An empty list leaves Partners empty,
        /// and partners must not be null because foreach would throw.
        /// </summary>
        public void SetPartners(List<Partner> partners)
        {
            Partners.Clear();
            foreach (var partner in partners)
            {
                Partners.Add(new PartnerItemViewModel(partner));
            }
        }

        public ObservableCollection<PartnerItemViewModel> Partners
        {
            get => _partners;
            set => SetProperty(ref _partners, value);
        }

        private async Task RefreshPartners()
        {
            // The flag passed is true only when the user is not in guest mode.
            var partnersResult = await Client.GetPartnerCoupons(GuestModeService.IsGuestMode == false).WithProgress();
            if (await partnersResult.CheckIsNotConnectedAndDisplayError())
            {
                return;
            }

            if (!partnersResult.IsSuccessful)
            {
                // The alert is not awaited, so the method returns at once and the rows already in
                // Partners stay unchanged.
                UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title).FireAndForget();
                return;
            }

            SetPartners(partnersResult.Payload);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// Created on first access and then cached. The command parameter is the tapped
        /// PartnerItemViewModel, whose Partner is handed to PartnerDetailsViewModel.
        /// </summary>
        public AsyncCommand NavigateToPartnerDetailsCommand => _navigateToPartnerDetailsCommand ?? (_navigateToPartnerDetailsCommand = new AsyncCommand<PartnerItemViewModel>(async (partnerItem) =>
        {
            await NavigationHelper.PushAsync<PartnerDetailsViewModel, Partner>(partnerItem.Partner);
        }));

        /// <summary>
        /// Only NetworkAccess.Internet counts as online. IsRefreshing is reset on both the offline
        /// path and the reload path so the bound refresh indicator stops.
        /// </summary>
        public AsyncCommand PullToRefreshCommand => _pullToRefreshCommand ?? (_pullToRefreshCommand = new AsyncCommand(async () =>
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(Master.connectivity_error_message, Master.generic_error_title);
                IsRefreshing = false;
                return;
            }

            await RefreshPartners();
            IsRefreshing = false;
        }));


        private async Task OnGuestModeChange()
        {
            await RefreshPartners();
        }

    }
}
