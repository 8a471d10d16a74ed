/*
 * Observable collection labelled with a key, so grouped lists can bind to both the group header
 * and its items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class Grouping<TKey, TValue> : ObservableCollection<TValue>, IGrouping<TKey, TValue>
    {

        public TKey Key { get; }

        public Grouping(TKey key, IEnumerable<TValue> values)
        {
            Key = key;
            // Filling Items directly adds the values without raising collection-change events
            // during construction.
            foreach (TValue item in values)
                Items.Add(item);
        }

        /// <summary>
        /// Copies an existing LINQ grouping, keeping its key.
        /// </summary>
        public Grouping(IGrouping<TKey, TValue> grouping) : this(grouping.Key, grouping)
        {
        }
    }
}
