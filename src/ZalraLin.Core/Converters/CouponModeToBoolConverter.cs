/*
 * Gives a bool from a coupon mode, with an optional parameter that flips the test.
 */
using System;
using System.Globalization;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class CouponModeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var couponMode = (CouponMode)value;
            // "I" in any letter case selects inverse mode; a null or other parameter leaves it
            // off.
            var isInverse = (parameter as string)?.Equals("I", StringComparison.OrdinalIgnoreCase) ?? false;

            // Normal mode is true for every mode except Download, while inverse mode is true only
            // for Download.
            return isInverse ? couponMode == CouponMode.Download : couponMode != CouponMode.Download;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
