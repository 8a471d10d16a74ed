/*
 * A coupon list cell that fixes label heights only on iOS, setting the date label once at
 * construction and the title label from each bound item's coupon title.
 */
using ZalraLin.Core.Helpers;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using Xamarin.Forms;

namespace ZalraLin.Core.Cells
{
	public partial class PartnerCouponCell : ViewCell
	{
		public PartnerCouponCell ()
		{
			InitializeComponent ();

			if (Device.RuntimePlatform == Device.iOS)
				lblDate.HeightRequest = 30;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			var partnerCouponVm = this.BindingContext as PartnerCouponItemViewModel;

			// Other binding contexts, null included, and other platforms leave the title height
			// unchanged.
			if (partnerCouponVm == null || Device.RuntimePlatform != Device.iOS)
				return;

			lblTitle.HeightRequest = CellHelper.GetLabelHeightRequest(partnerCouponVm.CouponTitle, 60, 25, true);

		}
	}
}
