/*
 * Maps a flag to an image name. Only a boxed true gives "filtersSelected"; false, null or any
 * non-bool value gives "filters". Converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class ShowFiltersToImageStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? "filtersSelected" : "filters";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
