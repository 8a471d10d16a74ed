/*
 * Converts a list of criteria into item view models for a filter screen and marks those already
 * present in the selected filters. It changes the caller's list as it works.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ZalraLin.Client.Models;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;

namespace ZalraLin.Core.Extensions
{
    public static class CriteriaExtensions
    {
        public static List<CriteriaItemViewModel> GetCriteriaItemViewModelList(this List<Criteria> criterias,
            ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>> selectedFilters,
            string searchRequestField, bool? isMultipleChoice = null, Category category = null)
        {
            // This changes the list passed in, dropping every criterion whose Value equals the
            // localized go_zalralin text, so the caller sees the shorter list afterwards.
            criterias.RemoveAll(criteria => criteria.Value == Master.go_zalralin);
            
            return criterias
                .Select(criteria =>
                {
                    // This test depends only on the field and not on the criterion, so when
                    // nothing is selected for the field, no item gets a selection state.
                    if (selectedFilters.Any(selectedFilter => selectedFilter.Key == searchRequestField))
                    {
                        // For example, with the pair ("amenities", a criterion valued "Pool") and
                        // the field "amenities", "Pool" is selected and "Wifi" is not.
                        var isSelected = selectedFilters.Any(selectedFilter => selectedFilter.Key == searchRequestField && selectedFilter.Value.Criteria.Value == criteria.Value);
                        // A null isMultipleChoice picks the category constructor; otherwise the
                        // bool constructor is used and the category is ignored.
                        return isMultipleChoice == null ? new CriteriaItemViewModel(criteria, category, isSelected) : new CriteriaItemViewModel(criteria, isMultipleChoice.Value, isSelected);
                    }
                    
                    return isMultipleChoice == null ? new CriteriaItemViewModel(criteria, category) : new CriteriaItemViewModel(criteria,
                        isMultipleChoice.Value);
                }).ToList();
        }
    }
}
