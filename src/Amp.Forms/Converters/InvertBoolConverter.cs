/*
 * Negates a bound bool in both directions, so a two-way binding round-trips. The pattern match
 * keeps null and non-bool values from throwing.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Amp.Forms.Converters
{
    // Anything but true (null, non-bool) counts as false.
    public class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is true);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is true);
    }
}
