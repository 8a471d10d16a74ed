/*
 * Picks a star image name for one star position from a numeric rating string, with the position
 * given as the parameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class RatingToStarsImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (string) value;
            // The parameter is parsed before the value is checked, so it must be an integer string
            // even when the rating is empty.
            var star = int.Parse((string) parameter);

            if (string.IsNullOrEmpty(val))
            {
                return string.Empty;
            }

            // For example, rating "3" with star "4" gives "starGrey", and with star "3" gives
            // "starGreen"; a rating that is not a number gives an empty name.
            if (int.TryParse(val, out var rating))
            {
                if (rating < star)
                {
                    return "starGrey";
                }

                return "starGreen";
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
