/*
 * View model base types: the generic variants add parameter preparation and a navigation result
 * delivered through a TaskCompletionSource. The non-generic base supplies container-resolved
 * services, a busy flag and a coupon mode whose changes call the UpdateCoupons hook. It tracks
 * connectivity between OnAppearing and OnDisappearing and offers navigation commands. It derives
 * the coupon mode from guest state and a server check, and looks up location, returning null on
 * any failure.
 */
using Amp.Caching;
using Amp.Forms.Ioc;
using Amp.Forms.Navigation;
using Amp.Forms.ViewModels;
using ZalraLin.Client.Extensions;
using ZalraLin.Core.Services;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using Xamarin.Essentials;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZalraLin.Core.ViewModels
{
    public abstract class BaseViewModel<TParameter> : BaseViewModel, IAmpViewModel<TParameter>
    {
        public abstract void OnPrepare(TParameter parameter);
    }

    public abstract class BaseViewModelResult<TResult> : BaseViewModel, IAmpViewModelResult<TResult>
    {
        public TaskCompletionSource<NavigationResult<TResult>> CloseTask { get; set; }

        /// <summary>
        /// TrySetResult makes repeat calls and calls after completion harmless, and the null check
        /// makes it a no-op when no caller awaits a result.
        /// </summary>
        public void SetResult(TResult result) => CloseTask?.TrySetResult(new NavigationResult<TResult>(true, result));

        public override void OnDestroy()
        {
            // A still-pending result is completed with success false and a default value, so a
            // caller awaiting this view model is not left waiting after it is destroyed.
            if (CloseTask != null && !CloseTask.Task.IsCompleted && !CloseTask.Task.IsFaulted)
            {
                CloseTask.TrySetResult(new NavigationResult<TResult>(false, default));
            }

            base.OnDestroy();
        }
    }

    public abstract class BaseViewModel<TParameter, TResult> : BaseViewModelResult<TResult>, IAmpViewModel<TParameter, TResult>
    {
        public abstract void OnPrepare(TParameter parameter);
    }

    public abstract class BaseViewModel : AmpViewModel
    {
        /// <summary>
        /// Resolved from the container on every access rather than stored.
        /// </summary>
        protected HttpClient Client => AppContainer.Resolve<HttpClient>();

        protected IGuestModeService GuestModeService => AppContainer.Resolve<IGuestModeService>();

        /// <summary>
        /// Unlike the properties above, this field is resolved once when the view model is
        /// constructed.
        /// </summary>
        protected ICacheService CacheService = AppContainer.Resolve<ICacheService>();

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private CouponMode _couponMode;
        public CouponMode CouponMode
        {
            get => _couponMode;
            set
            {
                // SetProperty's result is ignored, so UpdateCoupons runs on every assignment, even
                // one that repeats the current value.
                SetProperty(ref _couponMode, value);
                UpdateCoupons();
            }

        }

        protected virtual void UpdateCoupons()
        {
        }

        private Location _position;
        protected Location Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        Amp.Forms.Commands.AsyncCommand<CampingItemViewModel> _navigateToCampingCommand;
        /// <summary>
        /// The command is created on first access and cached; it navigates with the camping's ApiId
        /// as the parameter, so a null item would throw inside the command.
        /// </summary>
        public Amp.Forms.Commands.AsyncCommand<CampingItemViewModel> NavigateToCampingCommand => _navigateToCampingCommand ??
            (_navigateToCampingCommand = new Amp.Forms.Commands.AsyncCommand<CampingItemViewModel>(async (camping) =>
            {
                await NavigationHelper.PushAsync<CampingCardViewModel, string>(camping.Camping.ApiId);                
            }));

        Amp.Forms.Commands.AsyncCommand _navigateToProfileOrLogin;
        public Amp.Forms.Commands.AsyncCommand NavigateToProfileOrLogin => _navigateToProfileOrLogin ??
            (_navigateToProfileOrLogin = new Amp.Forms.Commands.AsyncCommand(async () =>
            {
                // Guest mode is read when the command runs, not when it is created.
                if (!GuestModeService.IsGuestMode)
                {
                    await NavigationHelper.PushModalAsync<ProfileViewModel>();
                }
                else
                {
                    await NavigationHelper.PushModalAsync<LoginViewModel>();
                }
            }));

        private bool _hasLostConnection;
        public bool HasLostConnection
        {
            get => _hasLostConnection;
            set => SetProperty(ref _hasLostConnection, value);
        }

        private void CurrentConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Any access level other than full Internet, such as Local or None, counts as lost
            // connection.
            HasLostConnection = e.NetworkAccess != NetworkAccess.Internet;
        }

        public override Task OnAppearing(bool firstTime)
        {
            // The current state is set before subscribing so the banner is right even if no change
            // event fires. Connectivity.ConnectivityChanged is static, so OnDisappearing must
            // unsubscribe or the event would keep this view model alive.
            HasLostConnection = Connectivity.NetworkAccess != NetworkAccess.Internet;
            Connectivity.ConnectivityChanged += CurrentConnectivityChanged;
            return base.OnAppearing(firstTime);
        }

        public override Task OnDisappearing()
        {
            Connectivity.ConnectivityChanged -= CurrentConnectivityChanged;
            return base.OnDisappearing();
        }

        protected async Task CalculateUserMode(bool isGuestMode)
        {
            if (isGuestMode)
            {
                CouponMode = CouponMode.Guest;
            }
            else
            {
                //Check if user has bought coupons
                var hasCouponBookResult = await Client.HasCouponBook();
                
                // When the helper reports no connection, the mode falls back to Guest and the
                // status code is not examined.
                if (await hasCouponBookResult.CheckIsNotConnectedAndDisplayError(false))
                {
                    CouponMode = CouponMode.Guest;
                    return;
                }

                // Only 200 OK means coupons were bought; any other status, e.g. 404, gives
                // AuthNoCoupons.
                var hasCoupons = hasCouponBookResult.StatusCode == HttpStatusCode.OK;
                CouponMode = (hasCoupons) ? CouponMode.AuthWithCoupons : CouponMode.AuthNoCoupons;
            }
        }

        protected async Task<Location> GetCurrentLocation()
        {
            try
            {
                // Medium accuracy; the lookup may return null when no location is available.
                var location = await Geolocation.GetLocationAsync(
                    new GeolocationRequest(GeolocationAccuracy.Medium));

                if (location != null) return location;

            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
            }

            // Every exception is swallowed, so callers get null for denied permission, disabled or
            // unsupported location, or any other failure, and must handle it.
            return null;
        }

    }
}
