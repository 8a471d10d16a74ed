/*
 * Code-behind for a XAML-defined page, typed to its coupon book purchase view model through the
 * base class.
 */
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CouponBookPurchasePage : BaseContentPage<ViewModels.CouponBookPurchaseViewModel>
    {
        public CouponBookPurchasePage() : base()
        {
            // Builds the page's controls from its compiled XAML, after the base constructor has
            // run.
            this.InitializeComponent();
        }
    }
}
