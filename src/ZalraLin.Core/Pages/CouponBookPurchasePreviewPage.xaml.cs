/*
 * Code-behind for a page typed to CouponBookPurchasePreviewViewModel; its constructor only loads
 * the XAML layout.
 */
using ZalraLin.Core.ViewModels;

namespace ZalraLin.Core.Pages
{
    public partial class CouponBookPurchasePreviewPage : BaseContentPage<CouponBookPurchasePreviewViewModel>
    {
        public CouponBookPurchasePreviewPage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
