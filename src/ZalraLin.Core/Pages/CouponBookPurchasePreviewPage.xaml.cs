using ZalraLin.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
    public partial class CouponBookPurchasePreviewPage : BaseContentPage<CouponBookPurchasePreviewViewModel>
    {
        public CouponBookPurchasePreviewPage()
        {
            InitializeComponent();
        }
    }
}
