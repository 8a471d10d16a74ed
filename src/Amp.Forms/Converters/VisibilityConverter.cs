/*
 * Maps a bound value to a bool by testing it against null. ConvertBack throws
 * NotSupportedException, so the converter only suits one-way bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Amp.Forms.Converters
{
    // Not null → true; Inverse flips it.
    public class VisibilityConverter : IValueConverter
    {
        public bool Inverse { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value != null) != Inverse;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
