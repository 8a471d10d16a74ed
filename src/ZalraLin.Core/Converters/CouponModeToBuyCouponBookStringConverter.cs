/*
 * Chooses localized coupon text from the coupon mode, with the parameter picking between a short
 * button title and a longer explanatory sentence.
 */
using System;
using System.Globalization;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class CouponModeToBuyCouponBookStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var couponMode = (CouponMode)value;
            // The "Button" check ignores letter case, and any other or missing parameter selects
            // the sentence form.
            var isButton = (parameter as string)?.Equals("Button", StringComparison.OrdinalIgnoreCase) ?? false;
            // Only SignUp and Buy have text, for example Buy with "Button" gives the buy title,
            // and every other mode falls to the default and shows nothing.
            switch (couponMode)
            {
                case CouponMode.SignUp:
                    return isButton ? Master.coupon_sign_up_title : Master.coupon_sign_up_to_access_coupons;
                case CouponMode.Buy:
                    return isButton ? Master.coupon_buy_title : Master.coupon_buy_book_to_access_coupons;
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
