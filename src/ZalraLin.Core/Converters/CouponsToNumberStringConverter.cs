/*
 * Formats how many coupons are available, e.g. "3" plus the plural text, from any bound sequence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalraLin.Localization;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class CouponsToNumberStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var couponsEnumerable = value as IEnumerable<object>;
            // Input that is not a sequence of objects counts as 0, so null produces "0" followed
            // by the text.
            var count = value is IEnumerable<object> ? couponsEnumerable.Count() : 0;
            // Only counts above one take the plural text, so 0 and 1 both use the singular string.
            var text = count > 1 ? Master.coupon_coupons_available_plural : Master.coupon_coupons_available;

            return $"{count} {text}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
