/*
 * Loads and shows the signed-in user's name, email, coupon book ownership, coupon guide and
 * campaign year. GetUserProfile runs on start, on refresh, and when EditProfileViewModel sends
 * "RefreshProfileMessage". It chains the profile, coupon book, guide and campaign requests and
 * stops at the first reported failure. The purchase view models push coupon book changes through
 * "HasCouponBookMessage", which updates the flag and the guide data without reloading the profile.
 * The remaining commands cover navigation, logout and disabling the account, and disabling reuses
 * Logout.
 */
using Acr.UserDialogs;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using System;
using System.Net;
using System.Threading.Tasks;
using ZalraLin.Client.Extensions;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.Messages;
using ZalraLin.Localization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalraLin.Core.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        private bool _isRefreshing;
        private string _name;
        private string _email;
        private bool _hasCouponBook;
        private CouponGuide _couponGuide;
        /// <summary>
        /// Formatted with "yyyy", so it holds the four-digit local year until a campaign request
        /// replaces it.
        /// </summary>
        private string _campaignYear = DateTime.Now.ToString("yyyy");
        private AsyncCommand _refreshCommand;
        private AsyncCommand _closeCommand;
        private AsyncCommand _logoutCommand;
        private AsyncCommand _navigateToEditProfileCommand;
        private AsyncCommand _disableAccountCommand;
        private AsyncCommand _navigateToCouponGuideCommand;
        private AsyncCommand _navigateToPurchaseCommand;
        private AsyncCommand _navigateToTutorialCommand;

        public ProfileViewModel()
        {
            // The message carries the new ownership flag, which OnHasCouponbookChanged applies
            // directly.
            MessagingCenter.Subscribe<CouponBookPurchaseViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage", async (sender, message) => await OnHasCouponbookChanged(message));
            MessagingCenter.Subscribe<CouponBookPurchasePreviewViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage", async (sender, message) => await OnHasCouponbookChanged(message));
            // The profile reload from this message runs with WithProgress, the same as on start.
            MessagingCenter.Subscribe<EditProfileViewModel>(this, "RefreshProfileMessage", async (sender) => await GetUserProfile().WithProgress());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            MessagingCenter.Unsubscribe<CouponBookPurchaseViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage");
            MessagingCenter.Unsubscribe<CouponBookPurchasePreviewViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage");
            MessagingCenter.Unsubscribe<EditProfileViewModel>(this, "RefreshProfileMessage");
        }

        /// <summary>
        /// The guide and campaign are requested only when the flag is true. Failures of either
        /// request are ignored, and the earlier values are kept. When the flag is false,
        /// CouponGuide keeps its old value, but ShowCouponGuide still turns false because it also
        /// checks the flag.
        /// </summary>
        private async Task OnHasCouponbookChanged(HasCouponBookMessage hasCouponBookMessage)
        {
            HasCouponBook = hasCouponBookMessage.HasCouponBook;

            if (HasCouponBook)
            {
                var getCouponGuideResult = await Client.GetCouponGuide();
                if (getCouponGuideResult.IsSuccessful)
                {
                    CouponGuide = getCouponGuideResult.Payload;
                }

                var currentCampaignResult = await Client.GetCurrentCampaign();
                if (currentCampaignResult.IsSuccessful)
                {
                    CampaignYear = currentCampaignResult.Payload;
                }
            }
        }

        public override async Task OnStart()
        {
            await GetUserProfile().WithProgress();
        }

        /// <summary>
        /// A guest user triggers no requests, and all properties keep their current values. Each
        /// later request runs only if the earlier step neither failed nor returned on the
        /// not-connected check.
        /// </summary>
        public async Task GetUserProfile()
        {
            if (GuestModeService.IsGuestMode)
            {
                return;
            }

            var profile = await Client.GetCurrentProfile();
            if (await profile.CheckIsNotConnectedAndDisplayError())
            {
                return;
            }

            if (!profile.IsSuccessful)
            {
                UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title).FireAndForget();
                return;
            }

            // The email is written to the cache under "UserEmail" before Email and Name are
            // updated.
            await CacheService.Set("UserEmail", profile.Payload.EmailAddress);
            Email = profile.Payload.EmailAddress;
            Name = profile.Payload.FullName;

            var hasCouponBookResult = await Client.HasCouponBook();
            if (await hasCouponBookResult.CheckIsNotConnectedAndDisplayError())
            {
                return;
            }

            if (!hasCouponBookResult.IsSuccessful)
            {
                UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title).FireAndForget();
                return;
            }

            // Ownership is read from the status code alone. Only 200 OK gives true; any other
            // successful code gives false and returns here, so the guide and campaign are not
            // fetched.
            HasCouponBook = hasCouponBookResult.StatusCode == HttpStatusCode.OK;
            if (!HasCouponBook)
            {
                return;
            }

            // A failed guide request is skipped silently, and the chain still goes on to the
            // campaign request.
            var getCouponGuideResult = await Client.GetCouponGuide();
            if (getCouponGuideResult.IsSuccessful)
            {
                CouponGuide = getCouponGuideResult.Payload;
            }

            var currentCampaignResult = await Client.GetCurrentCampaign();
            if (await currentCampaignResult.CheckIsNotConnectedAndDisplayError(false))
            {
                return;
            }

            if (!currentCampaignResult.IsSuccessful)
            {
                UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title).FireAndForget();
                return;
            }

            CampaignYear = currentCampaignResult.Payload;
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// ShowCouponGuide is computed from this field, so its change is raised here too.
        /// CouponGuide's setter does the same.
        /// </summary>
        public bool HasCouponBook
        {
            get => _hasCouponBook;
            set
            {
                SetProperty(ref _hasCouponBook, value);
                RaisePropertyChanged(() => ShowCouponGuide);
            }
        }

        public CouponGuide CouponGuide
        {
            get => _couponGuide;
            set
            {
                SetProperty(ref _couponGuide, value);
                RaisePropertyChanged(() => ShowCouponGuide);
            }
        }

        /// <summary>
        /// True only when a coupon book is owned and the guide has a non-empty description. For
        /// example, HasCouponBook true with CouponGuide null gives false.
        /// </summary>
        public bool ShowCouponGuide => _hasCouponBook && !string.IsNullOrEmpty(CouponGuide?.Description);

        public string CampaignYear
        {
            get => _campaignYear;
            set => SetProperty(ref _campaignYear, value);
        }

        /// <summary>
        /// Works like the partners pull-to-refresh: offline shows an alert, and IsRefreshing is
        /// cleared on every path. Unlike OnStart, GetUserProfile runs here without WithProgress.
        /// </summary>
        public AsyncCommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new AsyncCommand(async () =>
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(Master.connectivity_error_message, Master.generic_error_title);
                IsRefreshing = false;
                return;
            }

            await GetUserProfile();
            IsRefreshing = false;
        }));

        public AsyncCommand CloseCommand => _closeCommand ?? (_closeCommand = new AsyncCommand(async () =>
       {
           await NavigationHelper.PopModalAsync();
       }));

        public AsyncCommand LogoutCommand => _logoutCommand ?? (_logoutCommand = new AsyncCommand(async () =>
        {
            await Logout();
        }));

        /// <summary>
        /// The order matters. Cached user info is cleared and guest mode is set first, so
        /// ChangeRootPageIfNeeded reads IsGuestMode as true. The login page is then pushed modally
        /// on top.
        /// </summary>
        private async Task Logout()
        {
            await CacheService.ClearUserInfo();
            GuestModeService.SetGuestMode(true);
            await App.ChangeRootPageIfNeeded(GuestModeService.IsGuestMode, true);
            await NavigationHelper.PushModalAsync<LoginViewModel>();
        }

        /// <summary>
        /// Passes the current Email and Name to the edit page and waits for a string result. Only
        /// Name is updated on success. OperationCanceledException is caught, so a cancelled
        /// navigation leaves both values unchanged.
        /// </summary>
        public AsyncCommand NavigateToEditProfileCommand => _navigateToEditProfileCommand ?? (_navigateToEditProfileCommand = new AsyncCommand(async () =>
        {
            try
            {
                var profile = new Profile()
                {
                    EmailAddress = Email,
                    FullName = Name
                };

                var navigationResult = await NavigationHelper.PushAsync<EditProfileViewModel, Profile, string>(profile);

                if (navigationResult.Succeeded)
                {
                    Name = navigationResult.Result;
                }
            }
            catch (OperationCanceledException) { }
        }));

        /// <summary>
        /// Asks for confirmation, then disables the account for the current Email. On success it
        /// logs out exactly as LogoutCommand does. On failure it awaits a generic alert and the
        /// user stays signed in.
        /// </summary>
        public AsyncCommand DisableAccountCommand => _disableAccountCommand ?? (_disableAccountCommand = new AsyncCommand(async () =>
        {
            var confirm = await UserDialogs.Instance.ConfirmAsync(Master.profile_disable_acount_confirm_message, Master.profile_disable_acount_confirm_title,
                Master.yes, Master.no);

            if (!confirm)
            {
                return;
            }

            var disableResult = await Client.DisableAccount(Email).WithProgress();
            if (await disableResult.CheckIsNotConnectedAndDisplayError())
            {
                return;
            }

            if (disableResult.IsSuccessful)
            {
                await Logout();
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title);
            }
        }));

        public AsyncCommand NavigateToCouponGuideCommand => _navigateToCouponGuideCommand ?? (_navigateToCouponGuideCommand = new AsyncCommand(async () =>
        {
            // The tuple hands the current guide to the guide page with ShowFilterAddLine set to
            // false.
            await NavigationHelper.PushModalAsync<CouponGuideViewModel, (CouponGuide CouponGuide, bool ShowFilterAddLine)>((CouponGuide, false));
        }));

        public AsyncCommand NavigateToPurchaseCommand => _navigateToPurchaseCommand ?? (_navigateToPurchaseCommand = new AsyncCommand(async () =>
        {
            // Passes false to the purchase preview, whereas RegisterViewModel passes true after
            // sign-up.
            await NavigationHelper.PushModalAsync<CouponBookPurchasePreviewViewModel, bool>(false);
        }));

        public AsyncCommand NavigateToTutorialCommand => _navigateToTutorialCommand ?? (_navigateToTutorialCommand = new AsyncCommand(() =>
        {
            // The true flag reaches TutorialViewModel.OnPrepare, which hands it to every tutorial
            // page.
            return NavigationHelper.PushModalAsync<TutorialViewModel, bool>(true);
        }));
    }
}
