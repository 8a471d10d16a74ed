/*
 * Maps a bool to one of two settable objects, so a binding can pick any value by state.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class BoolToAnyValueConverter : IValueConverter
    {
        public object NegativeValue { get; set; }

        public object PositiveValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-bool input, including null, gives null rather than either configured value.
            if(!(value is bool b))
            {
                return null;
            }
            return b ? PositiveValue : NegativeValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
