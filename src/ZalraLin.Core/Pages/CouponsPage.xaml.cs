/*
 * Coupons page that only loads its XAML, typed to CouponsViewModel through the generic base page.
 */
using ZalraLin.Core.ViewModels;

namespace ZalraLin.Core.Pages
{
    public partial class CouponsPage : BaseContentPage<CouponsViewModel>
    {
        public CouponsPage()
        {
            InitializeComponent();
        }
    }
}
