/*
 * Selectable filter option for search criteria, carrying the criterion, its category name and its
 * request field. Every constructor ends in BaseInit, which sets the single/multiple-choice flag,
 * copies the title into Name and decides the initial selection. A rating constructor builds its
 * own Criteria with a localized star label.
 */
using Amp.Forms.ViewModels;
using ZalraLin.Client.Models;
using ZalraLin.Localization;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class CriteriaItemViewModel : AmpNotifyPropertyChanged
    {

        #region Fields

        private bool _isMultipleChoice;
        private bool _isSelected;
        private string _name;
        
        #endregion

        #region Properties

        /// <summary>
        /// Public setters without notification; set at construction only in the shown code.
        /// </summary>
        public Criteria Criteria { get; set; }

        public string CategoryName { get; set; }

        public string SearchRequestField { get; set; }

        public bool IsMultipleChoice
        {
            get => _isMultipleChoice;
            set => SetProperty(ref _isMultipleChoice, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Used without a category, so CategoryName and SearchRequestField stay null.
        /// </summary>
        public CriteriaItemViewModel(Criteria criteria, bool isMultipleChoice, bool? isSelected = null)
        {
            Init(criteria, isMultipleChoice, isSelected);
        }

        /// <summary>
        /// Takes the choice mode, display category name and request field from the category.
        /// </summary>
        public CriteriaItemViewModel(Criteria criteria, BaseCategory category, bool? isSelected = null)
        {
            Init(criteria, category.IsMultipleChoice, isSelected);
            CategoryName = category.Name;
            SearchRequestField = category.SearchRequestField;
        }

        /// <summary>
        /// Maps a star rating to a criterion whose Value is the rating as text. -1 is the
        /// "evaluating" label, 0 is "no star", 1 uses the singular star format, and higher values
        /// the plural; for example, 3 fills the stars format with 3 and Value "3".
        /// </summary>
        public CriteriaItemViewModel(int rating, bool isMultipleChoice, bool? isSelected = null)
        {
            if(rating == -1)
            {
                Criteria = new Criteria { Title = Master.filterdetails_rating_evaluating, Value = rating.ToString() };
            }
            else if (rating == 0)
            {
                Criteria = new Criteria { Title = Master.filterdetails_rating_no_star, Value = rating.ToString() };
            }
            else
            {
                Criteria = new Criteria { Title = string.Format(rating > 1 ? Master.filterdetails_rating_stars : Master.filterdetails_rating_star, rating), Value = rating.ToString() };
            }

            BaseInit(isMultipleChoice, isSelected);
        }

        private void Init(Criteria criteria, bool isMultipleChoice, bool? isSelected)
        {
            Criteria = criteria;

            BaseInit(isMultipleChoice, isSelected);
        }

        /// <summary>
        /// Requires Criteria to be set already, because Name is copied from its Title.
        /// </summary>
        private void BaseInit(bool isMultipleChoice, bool? isSelected)
        {
            IsMultipleChoice = isMultipleChoice;

            Name = Criteria.Title;

            if (isSelected != null)
            {
                IsSelected = isSelected.Value;
            }
            else
            {
                // With no explicit choice, a single-choice option whose Value is empty starts
                // selected; multiple-choice options start unselected.
                if (!isMultipleChoice && Criteria.Value == string.Empty)
                    IsSelected = true;
            }
        }

        #endregion

    }
}
