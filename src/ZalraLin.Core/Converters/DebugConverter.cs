/*
 * Passes values through unchanged in both directions, stopping in the debugger when one is
 * attached.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class DebugConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Without a debugger attached the break is skipped, so the converter has no effect at
            // run time.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
            return value;
        }
    }
}
