namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    // The user modes (Guest, AuthNoCoupons, AuthWithCoupons) are the coupon modes the screens test (None/SignUp, Buy, Download).
    public enum CouponMode
    {
        None = 0,
        Guest = None,
        SignUp = None,
        Buy = 1,
        AuthNoCoupons = Buy,
        Download = 2,
        AuthWithCoupons = Download
    }
}
