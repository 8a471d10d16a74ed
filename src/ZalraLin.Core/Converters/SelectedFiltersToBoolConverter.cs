/*
 * Reports whether the selected filter pairs contain any entry for the category named in the
 * parameter. This is used to highlight categories that are filtered.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using Xamarin.Forms;
using System.Linq;

namespace ZalraLin.Core.Converters
{
    public class SelectedFiltersToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var selectedFilters = (ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>>) value;
            var category = parameter as string;

            // The "moreFilters" group also counts campground type selections, so either key makes
            // it true.
            if (category == "moreFilters")
            {
                return selectedFilters.Any(selectedFilter => selectedFilter.Key == category || selectedFilter.Key == "campgroundType");
            }
            
            // Keys are compared exactly, so a null or unknown category gives false unless a pair
            // has that key.
            return selectedFilters.Any(selectedFilter => selectedFilter.Key == category);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
