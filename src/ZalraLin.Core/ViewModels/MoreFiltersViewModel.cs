/*
 * Builds filter criteria grouped by category, lets the user toggle them, and returns the chosen
 * ones. OnPrepare fills Filters. SelectCriteria and ResetFilters change only the IsSelected flags.
 * ApplyFilters reads those flags, passes the selected items back through SetResult and pops the
 * modal, while Close pops it without setting a result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.ViewModels.ItemsViewModel;

namespace ZalraLin.Core.ViewModels
{
	/// <summary>
	/// Takes the available filters plus the previous categories keyed by string, and yields the
	/// list of selected criteria as its result.
	/// </summary>
	public class MoreFiltersViewModel : BaseViewModel<(MoreFilters filters, ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>> prevCategories), List<CriteriaItemViewModel>>
	{
		#region Properties
		private List<Grouping<string, CriteriaItemViewModel>> _filters = new List<Grouping<string, CriteriaItemViewModel>>();
		public List<Grouping<string, CriteriaItemViewModel>> Filters
		{
			get => _filters;
			set => SetProperty(ref _filters, value);
		}

		#endregion

		#region Commands
		
		private AsyncCommand _selectCriteria;
		public AsyncCommand SelectCriteria => _selectCriteria ?? (
			_selectCriteria = new AsyncCommand<CriteriaItemViewModel>(criteria =>
			{
				// Multiple-choice items toggle on their own. Single-choice items behave like radio
				// buttons within their category: tapping the item that is already selected does
				// nothing, and otherwise the whole group sharing its CategoryName is cleared
				// before the tapped item is set, so only that item stays selected.
				if (criteria.IsMultipleChoice)
				{
					criteria.IsSelected = !criteria.IsSelected;
				}
				else
				{
					if (criteria.IsSelected)
						return;
					foreach (var item in Filters.FirstOrDefault(filter => filter.Key == criteria.CategoryName))
					{
						item.IsSelected = false;
					}
					criteria.IsSelected = true;
				}
			}));

		private AsyncCommand _applyFilters;
		public AsyncCommand ApplyFilters => _applyFilters ?? (
													   _applyFilters = new AsyncCommand(async () =>
													   {
														   var filterList = new List<CriteriaItemViewModel>();
														   foreach (var category in Filters)
														   {
																// Whether a category is multiple-choice is read from
																// its first item. A single-choice category whose
																// selected item has an empty Criteria.Value adds
																// nothing. Otherwise each selected item is added, so
																// a multiple-choice group with two ticked boxes adds
																// two entries.
																if (!category.First().IsMultipleChoice && category.First(criteria => criteria.IsSelected).Criteria.Value == string.Empty)
																	continue;
															   //On prend les options selectionnées
															   filterList.AddRange(category.Where(criteria => criteria.IsSelected));
														   }
														   SetResult(filterList);
														   await NavigationHelper.PopModalAsync();
													   }));

		private AsyncCommand _close;
		public AsyncCommand Close => _close ?? (
			_close = new AsyncCommand(async () =>
			{
				await NavigationHelper.PopModalAsync();
			}));

		private AsyncCommand _resetFilters;
		public AsyncCommand ResetFilters => _resetFilters ?? (
			_resetFilters = new AsyncCommand(() =>
			{
				foreach (var filter in Filters)
				{
					foreach (var item in filter)
					{
						if (item.IsMultipleChoice)
						{
							item.IsSelected = false;
						}
						else
						{
							// A single-choice group goes back to its empty-value item, which
							// ApplyFilters then skips, and a multiple-choice group ends with
							// nothing selected.
							item.IsSelected = item.Criteria.Value == string.Empty;
						}
					}
				}
			}));
		#endregion


		#region Action
		public override void OnPrepare((MoreFilters filters, ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>> prevCategories) parameter)
		{
			var criteriaResults = new List<CriteriaItemViewModel>();
			foreach (var category in parameter.filters.Categories)
			{
				var newResult = category.Criterias
										.GetCriteriaItemViewModelList(parameter.prevCategories,
																	  category.SearchRequestField, category: category);
				criteriaResults.AddRange(newResult);
			}
			// LINQ GroupBy keeps categories in the order they first appear. CategoryName is also
			// the key SelectCriteria uses to find an item's group.
			Filters = criteriaResults.GroupBy(result => result.CategoryName)
									 .Select(group => new Grouping<string, CriteriaItemViewModel>(group))
									 .ToList();
		}
		#endregion
	}

}
