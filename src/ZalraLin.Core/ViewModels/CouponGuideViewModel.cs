/*
 * Holds the coupon guide handed over in OnPrepare for binding and pops the modal page when
 * CloseCommand runs.
 */
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Client.Models;

namespace ZalraLin.Core.ViewModels
{
    public class CouponGuideViewModel : BaseViewModel<(CouponGuide CouponGuide, bool ShowFilterAddLine)>
    {
        private CouponGuide _couponGuide;
        private AsyncCommand _closeCommand;

        public CouponGuide CouponGuide
        {
            get => _couponGuide;
            set => SetProperty(ref _couponGuide, value);
        }

        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public AsyncCommand CloseCommand => _closeCommand ?? (_closeCommand = new AsyncCommand(() => NavigationHelper.PopModalAsync()));

        public override void OnPrepare((CouponGuide CouponGuide, bool ShowFilterAddLine) parameter)
        {
            CouponGuide = parameter.CouponGuide;
        }
    }
}
