/*
 * Shows the campgrounds for which the camper holds coupons, loading them through the client with a
 * cache fallback. RefreshMyCoupons is the single loading path. It reads the current location and
 * fetches the coupons. A successful result is written to the cache, while a connection or server
 * failure reads the cached copy instead. It then rebuilds Campings and sets the empty-state text.
 * The refresh runs on first appearance unless in guest mode, on pull-to-refresh when online, and
 * whenever a CouponsViewModel sends the download message subscribed in the constructor and removed
 * in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Client.Extensions;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalraLin.Core.ViewModels
{
	public class MyCouponsViewModel : BaseViewModel
	{
		#region Properties
		private bool _isRefreshing;
		public bool IsRefreshing
		{
			get => _isRefreshing;
			set => SetProperty(ref _isRefreshing, value);
		}

		private bool _hasCampings;
		public bool HasCampings
		{
			get => _hasCampings;
			set => SetProperty(ref _hasCampings, value);
		}
		#endregion

		#region Commands
		private AsyncCommand<CampingCouponsItemViewModel> _onCouponsClickCommand;

		public AsyncCommand<CampingCouponsItemViewModel> OnCouponsClickCommand => _onCouponsClickCommand ??
			 (_onCouponsClickCommand = new AsyncCommand<CampingCouponsItemViewModel>(async camping =>
			 {
				 await NavigationHelper.PushAsync<CouponsViewModel, (List<CouponWithRedeem>, BaseCamping)>((camping.Camping.Coupons, camping.Camping));
			 }));

		private AsyncCommand _pullToRefreshCommand;

		public AsyncCommand PullToRefreshCommand => _pullToRefreshCommand ?? (
			_pullToRefreshCommand = new AsyncCommand(async () =>
			{
				// When offline, the refresh stops here with an alert, and IsRefreshing is cleared
				// so the refreshing state does not stay set.
				if (Connectivity.NetworkAccess != NetworkAccess.Internet)
					{
						await UserDialogs.Instance.AlertAsync(Master.connectivity_error_message,
															  Master.generic_error_title);
						IsRefreshing = false;
						return;
					}

				await RefreshMyCoupons();

				IsRefreshing = false;
			}));
		#endregion
		
		private string _emptyOrLoadingTitle = Master.coupons_loading_state;
		public string EmptyOrLoadingTitle {
			get => _emptyOrLoadingTitle;
			set => SetProperty(ref _emptyOrLoadingTitle, value);
		}
		
		private ObservableCollection<CampingCouponsItemViewModel> _campings = new ObservableCollection<CampingCouponsItemViewModel>();
		public ObservableCollection<CampingCouponsItemViewModel> Campings
		{
			get => _campings;
			set => SetProperty(ref _campings, value);
		}

		public MyCouponsViewModel()
		{
			MessagingCenter.Subscribe<CouponsViewModel>(this, "DownloadedCouponMessage", async _ =>
			{
				await OnDownloadedCoupon();
			});
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			MessagingCenter.Unsubscribe<CouponsViewModel>(this, "DownloadedCouponMessage");
		}

		private async Task OnDownloadedCoupon()
		{
			// Unlike the pull command, this message-driven path raises IsRefreshing itself before
			// refreshing.
			IsRefreshing = true;
			
			await RefreshMyCoupons().Safe();

			IsRefreshing = false;
		}

		#region Actions
		public override async Task OnAppearing(bool firstTime)
		{
			await base.OnAppearing(firstTime);
			if (firstTime)
			{
				// Guest users trigger no request: the list is emptied and the empty-state title
				// replaces the loading one.
				if (GuestModeService.IsGuestMode)
				{
					Campings.Clear();
					EmptyOrLoadingTitle = Master.coupons_empty_state;
					return;
				}
				
				await RefreshMyCoupons();
			}
		}
		
		private async Task RefreshMyCoupons()
		{
			// The loading title stays while the location and coupons are fetched, and it is
			// replaced by the empty-state title at the end.
			EmptyOrLoadingTitle = Master.coupons_loading_state;

			Position = await GetCurrentLocation();

			var campingWithCouponsResult = await Client.GetCouponsByCamper().WithProgress();

			CampingCoupons[] campingsWithCoupons;
			// Either a failed connectivity check or an unsuccessful response falls back to the
			// cached array, which is null when nothing has been cached.
			if (await campingWithCouponsResult.CheckIsNotConnectedAndDisplayError(true) || !campingWithCouponsResult.IsSuccessful)
			{
				// Afficher les infos du cache s'il y en a
				campingsWithCoupons = await CacheService.Get<CampingCoupons[]>("DownloadedCoupon", defaultValue: null);
			}
			else
			{
				// A null payload becomes an empty array, so an empty list is cached instead of the
				// old entry being kept.
				campingsWithCoupons = campingWithCouponsResult.Payload?.ToArray() ?? new CampingCoupons[] { };
				
				await CacheService.Set("DownloadedCoupon", campingsWithCoupons);
			}

			// The cached value can be null, so both HasCampings and the projection guard against
			// it. Each item receives the Position just read.
			HasCampings = campingsWithCoupons.Safe().Any();
			var viewModels = (campingsWithCoupons ?? new CampingCoupons[] { }).Select(camping => new CampingCouponsItemViewModel(camping, Position));
			Campings.Clear();
			foreach (var viewModel in viewModels)
			{
				Campings.Add(viewModel);
			}

			EmptyOrLoadingTitle = Master.coupons_empty_state;
		}
		#endregion
	}
}
