/*
 * Shows one partner's coupons and, when the user acts on a coupon, sends them to login or to
 * buying a coupon book. The partner arrives through OnPrepare or SetPartnerCoupons, which store
 * its name as Title along with its coupon list. Initialize, run from OnStart or started by
 * SetPartnerCoupons, works out the user mode and then builds Coupons from that list plus the
 * formatted coupon-book price. When either coupon-book purchase view model sends its message, the
 * partner list is fetched again. This partner's coupons are then picked out by matching Title, and
 * the items are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Client.Extensions;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Core.Messages;
using ZalraLin.Localization;
using Xamarin.Forms;

namespace ZalraLin.Core.ViewModels
{
    public class PartnerDetailsViewModel : BaseViewModel<Partner>
	{
		#region Properties
		
		private string _title;
		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}
		
		private string _partnerUrl;
		public string PartnerUrl
		{
			get => _partnerUrl;
			set => SetProperty(ref _partnerUrl, value);
		}

		private List<PartnerCoupon> _partnerCoupons;

		private string _price = String.Empty;

		private bool _hasOnlyOnePartner;
		public bool HasOnlyOnePartner
		{
			get => _hasOnlyOnePartner;
			set => SetProperty(ref _hasOnlyOnePartner, value);
		}

		private List<PartnerCouponItemViewModel> _coupons = new List<PartnerCouponItemViewModel>();

		public List<PartnerCouponItemViewModel> Coupons
		{
			get => _coupons;
			set => SetProperty(ref _coupons, value);
		}
		
		#endregion

		#region Commands
		
		private AsyncCommand _couponActionCommand;
		/// <summary>
		/// Every coupon item gets this same command, so the action depends only on the current
		/// CouponMode: Buy opens the purchase preview, and any other mode opens login.
		/// </summary>
		public AsyncCommand CouponActionCommand => _couponActionCommand ?? (_couponActionCommand = new AsyncCommand(async () =>
		{
			// Guest mode or no coupon book
			if (CouponMode != ItemsViewModel.CouponMode.Buy)
			{
				await NavigationHelper.PushModalAsync<LoginViewModel>();
			}
			// Logged in and no coupon book
			else
			{
				await NavigationHelper.PushModalAsync<CouponBookPurchasePreviewViewModel>();
			}
		}));
		
		#endregion

		
		
		#region Contructor

		public PartnerDetailsViewModel()
		{
			// Two view models send the same message name, so two subscriptions keyed by sender
			// type are needed, and OnDestroy removes both.
			MessagingCenter.Subscribe<CouponBookPurchaseViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage", async (sender, message) =>
			{ 
				await OnHasCouponbookChanged();
			});
			MessagingCenter.Subscribe<CouponBookPurchasePreviewViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage", async (sender, message) =>
			{ 
				await OnHasCouponbookChanged();
			});
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			MessagingCenter.Unsubscribe<CouponBookPurchaseViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage");
			MessagingCenter.Unsubscribe<CouponBookPurchasePreviewViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage");
		}

		public override void OnPrepare(Partner parameter)
		{
			Title = parameter.CompanyName;
			_partnerCoupons = parameter.Coupons;
		}

		#endregion

		#region Methode

		/// <summary>
		/// Unlike OnPrepare, this also sets the logo URL and HasOnlyOnePartner. It starts
		/// Initialize without awaiting it, so Coupons is filled in after this method returns.
		/// </summary>
		public void SetPartnerCoupons(Partner partner)
		{
			HasOnlyOnePartner = true;

			Title = partner.CompanyName;
			PartnerUrl = partner.CompanyLogoUrl?.GetUrlWithBaseAddress();
			_partnerCoupons = partner.Coupons;
			
			Initialize().FireAndForget();
		}
		
		public override async Task OnStart()
		{
			await Initialize();
		}
		
		public async Task Initialize()
		{
			await CalculateUserMode(GuestModeService.IsGuestMode);
		
			await DisplayCoupons().WithProgress();	
		}
		
		private async Task OnHasCouponbookChanged()
		{
			await CalculateUserMode(GuestModeService.IsGuestMode);
			
			//Récupération des partnaires avec du progress
			await RefreshPartners().WithProgress();

			await DisplayCoupons().WithProgress();
		}

		private async Task RefreshPartners()
		{
			// The flag passed to the request is true only for logged-in users.
			var partnersResult = await Client.GetPartnerCoupons(!GuestModeService.IsGuestMode).WithProgress();
			if (await partnersResult.CheckIsNotConnectedAndDisplayError(true))
			{
				return;
			}

			// On failure _partnerCoupons is left unchanged, so the following DisplayCoupons
			// rebuilds from the previous list. The alert is not awaited.
			if (!partnersResult.IsSuccessful)
			{
				UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title).FireAndForget();
				return;
			}

			// The partner is matched by CompanyName against Title, as set by OnPrepare or
			// SetPartnerCoupons.
			_partnerCoupons = partnersResult.Payload.First(partner => partner.CompanyName == Title).Coupons;
		}

		private async Task DisplayCoupons()
		{
			var couponBookInformationResult = await Client.GetPrice("");
			// If the price cannot be read, _price keeps its previous value, which starts as
			// String.Empty, and the items are still built with it. A price of 12.5 is formatted
			// with N2 as 12.50 under en-US conventions.
			if (!await couponBookInformationResult.CheckIsNotConnectedAndDisplayError(false) && couponBookInformationResult.IsSuccessful)
			{
				_price = couponBookInformationResult.Payload.Price.ToString("N2", CultureInfo.CurrentCulture);
			}
			
			//Création de la liste des items de la vue avec les Coupons disponibles
			Coupons = _partnerCoupons
				.Select(coupon => new PartnerCouponItemViewModel(coupon, CouponActionCommand, _price))
				.ToList();
		}
		
		#endregion
	}
}
