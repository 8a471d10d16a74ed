/*
 * Search filter shapes. SearchCriterias groups categories, and each BaseCategory names its request
 * field and whether several choices may be picked. Category lists Criteria entries with a title
 * and a value, while Ratings holds plain ints. MoreFilters nests further Category groups.
 * AutoCompleteSearch is one suggestion whose parameters name a Field.
 */
using System.Collections.Generic;

namespace ZalraLin.Client.Models
{
    public class SearchCriterias
    {
        public Category Electricity { get; set; }
        public Category Activities { get; set; }
        public Ratings Ratings { get; set; }
        public Category ReadyToCamp { get; set; }
        public MoreFilters MoreFilters { get; set; }
    }

    public class BaseCategory
    {
        public string Name { get; set; }
        public string SearchRequestField { get; set; }
        public bool IsMultipleChoice { get; set; }
    }

    public class Category : BaseCategory
    {
        public List<Criteria> Criterias { get; set; }
    }

    public class Ratings : BaseCategory
    {
        /// <summary>
        /// Plain integers, with no titles attached.
        /// </summary>
        public List<int> Rating { get; set; }
    }

    public class MoreFilters
    {
        public List<Category> Categories { get; set; }
    }

    public class Criteria
    {
        public string Title { get; set; }
        public string Value { get; set; }
    }

    public class AutoCompleteSearch
    {
        public string Category { get; set; }
        public string Label { get; set; }
        public AutoCompleteParameters Parameters { get; set; }
    }

    public class AutoCompleteParameters
    {
        public string Field { get; set; }
    }
}
