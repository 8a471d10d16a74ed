/*
 * Shows the coupon guide in a web view with no back button, and hands any http or https link to
 * the device instead of loading it inline.
 */
using System;

using Xamarin.Forms;

using ZalraLin.Core.ViewModels;

namespace ZalraLin.Core.Pages
{
    public partial class CouponGuidePage : BaseContentPage<CouponGuideViewModel>
    {
        public CouponGuidePage()
        {
            NavigationPage.SetHasBackButton(this, false);

            InitializeComponent();

            webView.Navigating += (sender, e) => {
                // The case-insensitive prefix also matches https; other schemes still load inside
                // the web view.
                if (e.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) {
                    e.Cancel = true;
                    Device.OpenUri(new Uri(e.Url));
                }
            };
        }
    }
}
