/*
 * Shows the choices of one filter category or ratings list and returns the chosen ones to the page
 * that opened it modally. OnPrepare receives either a Category or a Ratings object plus the
 * filters already applied. It builds one CriteriaItemViewModel per choice with its selection
 * restored and sets the title. The commands change selection on those items in place. ApplyFilters
 * hands the selected items back through SetResult and closes the modal, while Close closes it
 * without a result.
 */
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Client.Models;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalraLin.Core.Extensions;

namespace ZalraLin.Core.ViewModels
{
    public class FilterDetailsViewModel : BaseViewModel<(object categoryOrRatingsWithNoAdditionalCategoryModel, ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>> selectedFilters), List<CriteriaItemViewModel>>
    {
        List<CriteriaItemViewModel> _criterias = new List<CriteriaItemViewModel>();
        BaseCategory _baseCategory;
        string _title;

        AsyncCommand _selectCriteria;
        AsyncCommand _applyFilters;
        AsyncCommand _close;
        AsyncCommand _resetFilters;

        public FilterDetailsViewModel() { }

        public override void OnPrepare((object categoryOrRatingsWithNoAdditionalCategoryModel, ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>> selectedFilters) parameter)
        {
            // The first tuple element is tried as a Category, then as Ratings. The second element
            // holds the applied filters keyed by search request field.
            var parameterCategory = parameter.categoryOrRatingsWithNoAdditionalCategoryModel as Category;
            if (parameterCategory != null)
            {
                _baseCategory = parameterCategory;
                Criterias = parameterCategory.Criterias.GetCriteriaItemViewModelList(parameter.selectedFilters,_baseCategory.SearchRequestField ,_baseCategory.IsMultipleChoice); 
            }
            else
            {
                var ratings = parameter.categoryOrRatingsWithNoAdditionalCategoryModel as Ratings;
                if (ratings != null)
                {
                    _baseCategory = ratings;
                    Criterias = ratings.Rating.Select(rating =>
                    {
                        // Selection is restored only when some applied filter uses this category's
                        // search field. A rating counts as selected when such a filter's
                        // Criteria.Value equals rating.ToString(), for example the value "4"
                        // against rating 4.
                        if (parameter.selectedFilters.Any(selectedFilter => selectedFilter.Key == _baseCategory.SearchRequestField))
                        {
                            var isSelected = parameter.selectedFilters.Any(selectedFilter => selectedFilter.Key == _baseCategory.SearchRequestField
                                                                        && selectedFilter.Value.Criteria.Value == rating.ToString());
                            return new CriteriaItemViewModel(rating, _baseCategory.IsMultipleChoice, isSelected);
                        }
                        return new CriteriaItemViewModel(rating, _baseCategory.IsMultipleChoice);
                    }).ToList();
                }
            }
            Title = _baseCategory.Name;
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public List<CriteriaItemViewModel> Criterias
        {
            get => _criterias;
            set => SetProperty(ref _criterias, value);
        }

        public AsyncCommand SelectCriteria => _selectCriteria ?? (_selectCriteria = new AsyncCommand<CriteriaItemViewModel>(criteria =>
        {
            // Multiple-choice items toggle independently. In single-choice mode, tapping the
            // selected item does nothing, and tapping another clears every item first, so exactly
            // one stays selected.
            if (criteria.IsMultipleChoice)
            {
                criteria.IsSelected = !criteria.IsSelected;
            }
            else if (!criteria.IsSelected)
            {
                foreach (var item in Criterias)
                {
                    item.IsSelected = false;
                }
                criteria.IsSelected = true;
            }
        }));

        public AsyncCommand ApplyFilters => _applyFilters ?? (_applyFilters = new AsyncCommand(async () =>
        {
            List<CriteriaItemViewModel> criterias = new List<CriteriaItemViewModel>();
            // In single-choice mode, the item whose Value is empty acts as the cleared state. When
            // it is the selected item, an empty list is returned instead of that item.
            if (!_baseCategory.IsMultipleChoice && Criterias.First(criteria => criteria.IsSelected).Criteria.Value == string.Empty)
            {
                SetResult(criterias);
                await NavigationHelper.PopModalAsync();
                return;
            }

            // In every other case, all selected items are returned in list order.
            criterias = Criterias.Where(criteria => criteria.IsSelected).ToList();
            SetResult(criterias);
            await NavigationHelper.PopModalAsync();
        }));

        /// <summary>
        /// This closes the modal without calling SetResult.
        /// </summary>
        public AsyncCommand Close => _close ?? (_close = new AsyncCommand(async () =>
            await NavigationHelper.PopModalAsync()));
        
        public AsyncCommand ResetFilters => _resetFilters ?? (_resetFilters = new AsyncCommand(() =>
        {
            if(_baseCategory.IsMultipleChoice)
            {
                foreach (var criteria in Criterias)
                {
                    criteria.IsSelected = false;
                }
            }
            else
            {
                foreach (var criteria in Criterias)
                {
                    // A single-choice reset re-selects only the empty-valued item, which is the
                    // cleared state ApplyFilters checks for. A multiple-choice reset leaves
                    // nothing selected.
                    criteria.IsSelected = criteria.Criteria.Value == string.Empty;
                }
            }
        }));
    }
}
