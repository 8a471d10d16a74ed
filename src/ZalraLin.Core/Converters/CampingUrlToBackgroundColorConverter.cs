using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    // Without a camping picture the cell gets the default background; with one, the picture (and its gradient) shows through.
    public class CampingUrlToBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns Color.Transparent for any non-empty string; a null, empty or non-string
            // value gets the default camping background.
            return string.IsNullOrEmpty(value as string) ? AppColors.DefaultCampingBackground : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
