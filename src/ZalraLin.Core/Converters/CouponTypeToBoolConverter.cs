/*
 * Reports whether a list of coupon types holds the type whose Id is passed as the binding
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZalraLin.Client.Models;
using System.Linq;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class CouponTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var couponTypes = value as IList<CouponType>;
            var couponTypeParam = parameter as string;
            
            // Ids are compared with ordinal string equality, so a parameter of "A" does not match
            // an Id of "a".
            return couponTypes.Safe().Any(p => p.Id == couponTypeParam);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
