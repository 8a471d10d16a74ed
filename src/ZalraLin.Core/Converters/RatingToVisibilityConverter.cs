/*
 * Decides visibility from a rating string: any parsed rating of zero or more shows the element.
 * The parameter "I" reverses the result.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class RatingToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (string) value;
            var p = parameter?.ToString() ?? string.Empty;
            // The match is case-sensitive, so "i" does not invert.
            var inverse = p == "I";

            if (string.IsNullOrEmpty(val))
            {
                // A missing or unparsable rating counts as no rating, so the result is false
                // normally and true when inverted.
                return inverse;
            }

            if (int.TryParse(val, out int rating))
            {
                // For example, "0" gives true and "-1" gives false, and inverse mode swaps both.
                return inverse ? rating < 0 : rating >= 0;
            }

            return inverse;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
