/*
 * Builds an image name from a base name in the parameter, adding "Selected" when the bound flag is
 * true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class SelectedCriteriaToImageStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isSelected = (bool) value;
            var param = parameter as string;

            if (!isSelected)
            {
                return param;
            }

            // For example, the parameter "pool" becomes "poolSelected" when selected and stays
            // "pool" otherwise.
            return param + "Selected";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
