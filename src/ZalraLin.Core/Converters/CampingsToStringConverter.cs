/*
 * Builds a result-count label such as "5 results" from the campings collection, for display only.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;
using Xamarin.Forms;

namespace ZalraLin.Core.Converters
{
    public class CampingsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var campings = (ObservableCollection<CampingItemViewModel>) value;
            // Only counts above one take the plural text, so both 0 and 1 use the singular string,
            // e.g. "0 " plus the singular text.
            return campings.Count > 1 ? $"{campings.Count} {Master.home_search_results}" : $"{campings.Count} {Master.home_search_result}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
