/*
 * Displays a coupon item and, on iOS only, fixes the season label height when the cell is built
 * and recomputes the title label height from the coupon title whenever a coupon view model is
 * bound.
 */
using ZalraLin.Core.Helpers;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using Xamarin.Forms;

namespace ZalraLin.Core.Cells
{
    public partial class CouponCell : ViewCell
    {
        public CouponCell()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
                lblSeason.HeightRequest = 30;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            (BindingContext as CouponItemViewModel)?.Let(c =>
            {
                // Other platforms keep the title height set by the layout.
                if (Device.RuntimePlatform != Device.iOS) return;

                lblTitle.HeightRequest = CellHelper.GetLabelHeightRequest(c.CouponTitle, 60, 25, true);
            });
        }
    }
}
