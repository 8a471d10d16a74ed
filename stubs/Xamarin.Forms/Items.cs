// Stands in for Xamarin.Forms (not served here): cells, ListView, CarouselView and IndicatorView, realizing one element per item as logical children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public sealed class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex)
        {
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Item { get; }
        public int ItemIndex { get; }
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);

        public event EventHandler Tapped;

        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }

        public double Height { get; set; } = -1;

        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);

        internal void SendTapped() => OnTapped();
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View _view;

        public View View
        {
            get => _view;
            set
            {
                if (_view == value)
                {
                    return;
                }
                OnPropertyChanging();
                var old = _view;
                _view = value;
                ReplaceLogicalChild(old, value);
                OnPropertyChanged();
            }
        }
    }

    // Builds the element shown for one item: a template's content, or its text when there is no template.
    static class ItemContent
    {
        public static Cell CreateCell(DataTemplate template, object item, BindableObject container)
        {
            var content = template?.CreateFor(item, container);
            // With no template, or a template whose content is neither a Cell nor a View, this
            // stub shows the item's ToString text in a Label inside a ViewCell; Xamarin.Forms'
            // ListView builds a TextCell with that text instead.
            var cell = content as Cell ?? new ViewCell { View = content as View ?? new Label { Text = item?.ToString() } };
            cell.BindingContext = item;
            return cell;
        }

        public static View CreateView(DataTemplate template, object item, BindableObject container)
        {
            var content = template?.CreateFor(item, container);
            var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty IsGroupingEnabledProperty = BindableProperty.Create(nameof(IsGroupingEnabled), typeof(bool), typeof(ListView), false,
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).ReplaceLogicalChild(o as Element, n as Element));
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).ReplaceLogicalChild(o as Element, n as Element));
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView),
            SeparatorVisibility.Default);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(ListView), null);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null,
            BindingMode.OneWayToSource, propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));

        sealed class Group
        {
            public object Source;
            public Cell Header;
            public readonly List<Cell> Cells = new List<Cell>();
        }

        readonly List<Group> _groups = new List<Group>();
        readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();

        public ListView() : this(ListViewCachingStrategy.RetainElement)
        {
        }

        /// <summary>
        /// The caching strategy is only stored, and each cell here is created once per item
        /// whatever the setting; in Xamarin.Forms, RecycleElement reuses cells by giving them the
        /// BindingContext of other items.
        /// </summary>
        public ListView([Parameter("CachingStrategy")] ListViewCachingStrategy cachingStrategy)
        {
            CachingStrategy = cachingStrategy;
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler Refreshing;

        public ListViewCachingStrategy CachingStrategy { get; }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }

        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        // User entry point: pull to refresh (also the programmatic refresh, as in XF).
        public void BeginRefresh()
        {
            var command = RefreshCommand;
            if (command != null && !command.CanExecute(null))
            {
                return;
            }
            SetValueCore(IsRefreshingProperty, true);
            Refreshing?.Invoke(this, EventArgs.Empty);
            command?.Execute(null);
        }

        public void EndRefresh() => SetValueCore(IsRefreshingProperty, false);

        // User entry point: a tap on a row; with grouping the index counts the group header rows too.
        public void NotifyRowTapped(int index)
        {
            if (!IsGroupingEnabled)
            {
                NotifyRowTapped(0, index);
                return;
            }
            for (var groupIndex = 0; groupIndex < _groups.Count; groupIndex++)
            {
                if (index == 0)
                {
                    return;
                }
                index--;
                if (index < _groups[groupIndex].Cells.Count)
                {
                    NotifyRowTapped(groupIndex, index);
                    return;
                }
                index -= _groups[groupIndex].Cells.Count;
            }
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        // User entry point: a tap on the item at inGroupIndex of group groupIndex.
        public void NotifyRowTapped(int groupIndex, int inGroupIndex)
        {
            var cell = _groups[groupIndex].Cells[inGroupIndex];
            if (!IsEnabled || !Button.IsShown(this) || !cell.IsEnabled)
            {
                return;
            }
            var item = cell.BindingContext;
            SetValueCore(SelectedItemProperty, item);
            cell.SendTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(IsGroupingEnabled ? _groups[groupIndex].Source : null, item, inGroupIndex));
        }

        // Device entry point: an item scrolled into view.
        public void SendItemAppearing(object item)
        {
            ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item, IndexOf(item)));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Every row's view is laid out at the full width and height of the list; in
            // Xamarin.Forms the platform renderer sizes each row, by RowHeight or by its content
            // when HasUnevenRows is set.
            foreach (var child in LogicalChildren.ToArray())
            {
                (child as View ?? (child as ViewCell)?.View)?.Layout(new Rectangle(0, 0, width, height));
            }
        }

        int IndexOf(object item) => _groups.SelectMany(g => g.Cells).Select(c => c.BindingContext).ToList().IndexOf(item);

        void OnSelectedItemChanged(object item)
        {
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, item == null ? -1 : IndexOf(item)));
        }

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldNotifier)
            {
                oldNotifier.CollectionChanged -= OnCollectionChanged;
            }
            if (newSource is INotifyCollectionChanged newNotifier)
            {
                newNotifier.CollectionChanged += OnCollectionChanged;
            }
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IsGroupingEnabled || _groups.Count != 1)
            {
                Rebuild();
                return;
            }
            var cells = _groups[0].Cells;
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0 && e.NewStartingIndex <= cells.Count)
            {
                var index = e.NewStartingIndex;
                foreach (var item in e.NewItems)
                {
                    var cell = ItemContent.CreateCell(ItemTemplate, item, this);
                    var logicalIndex = index < cells.Count ? LogicalChildren.ToList().IndexOf(cells[index]) : -1;
                    cells.Insert(index++, cell);
                    AddLogicalChild(cell, logicalIndex);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0 && e.OldStartingIndex + e.OldItems.Count <= cells.Count)
            {
                for (var i = 0; i < e.OldItems.Count; i++)
                {
                    var cell = cells[e.OldStartingIndex];
                    cells.RemoveAt(e.OldStartingIndex);
                    RemoveLogicalChild(cell);
                }
            }
            else
            {
                Rebuild();
            }
        }

        // One cell per item (and per group header), BindingContext = the item (or the group).
        void Rebuild()
        {
            foreach (var notifier in _watched)
            {
                notifier.CollectionChanged -= OnGroupChanged;
            }
            _watched.Clear();
            foreach (var group in _groups)
            {
                RemoveLogicalChild(group.Header);
                foreach (var cell in group.Cells)
                {
                    RemoveLogicalChild(cell);
                }
            }
            _groups.Clear();
            var source = ItemsSource;
            if (source == null)
            {
                return;
            }
            // Every item and group header gets its cell here at once, so all of them become
            // logical children straight away; Xamarin.Forms' ListView creates cells only as rows
            // are realized.
            if (!IsGroupingEnabled)
            {
                var group = new Group { Source = source };
                _groups.Add(group);
                foreach (var item in source)
                {
                    var cell = ItemContent.CreateCell(ItemTemplate, item, this);
                    group.Cells.Add(cell);
                    AddLogicalChild(cell);
                }
                return;
            }
            foreach (var groupSource in source)
            {
                var group = new Group { Source = groupSource };
                _groups.Add(group);
                group.Header = ItemContent.CreateCell(GroupHeaderTemplate, groupSource, this);
                AddLogicalChild(group.Header);
                if (groupSource is INotifyCollectionChanged notifier)
                {
                    notifier.CollectionChanged += OnGroupChanged;
                    _watched.Add(notifier);
                }
                foreach (var item in groupSource as IEnumerable ?? Array.Empty<object>())
                {
                    var cell = ItemContent.CreateCell(ItemTemplate, item, this);
                    group.Cells.Add(cell);
                    AddLogicalChild(cell);
                }
            }
        }

        void OnGroupChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();
    }

    public class CarouselView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).Rebuild());
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnPositionChanged((int)n));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnCurrentItemChanged(n));
        public static readonly BindableProperty IsBounceEnabledProperty = BindableProperty.Create(nameof(IsBounceEnabled), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IndicatorViewProperty = BindableProperty.Create(nameof(IndicatorView), typeof(IndicatorView), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).LinkIndicator((IndicatorView)n));

        readonly List<View> _views = new List<View>();
        readonly List<object> _items = new List<object>();

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public bool IsBounceEnabled { get => (bool)GetValue(IsBounceEnabledProperty); set => SetValue(IsBounceEnabledProperty, value); }

        public IndicatorView IndicatorView { get => (IndicatorView)GetValue(IndicatorViewProperty); set => SetValue(IndicatorViewProperty, value); }

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldNotifier)
            {
                oldNotifier.CollectionChanged -= OnCollectionChanged;
            }
            if (newSource is INotifyCollectionChanged newNotifier)
            {
                newNotifier.CollectionChanged += OnCollectionChanged;
            }
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            foreach (var view in _views)
            {
                RemoveLogicalChild(view);
            }
            _views.Clear();
            _items.Clear();
            foreach (var item in ItemsSource ?? Array.Empty<object>())
            {
                var view = ItemContent.CreateView(ItemTemplate, item, this);
                _items.Add(item);
                _views.Add(view);
                AddLogicalChild(view);
            }
            var position = _items.Count == 0 ? 0 : Math.Max(0, Math.Min(Position, _items.Count - 1));
            SetValueCore(PositionProperty, position);
            SetValueCore(CurrentItemProperty, _items.Count == 0 ? null : _items[position]);
        }

        void OnPositionChanged(int newPosition)
        {
            if (newPosition >= 0 && newPosition < _items.Count)
            {
                SetValueCore(CurrentItemProperty, _items[newPosition]);
            }
        }

        void OnCurrentItemChanged(object newItem)
        {
            var index = _items.IndexOf(newItem);
            if (index >= 0)
            {
                SetValueCore(PositionProperty, index);
            }
        }

        void LinkIndicator(IndicatorView indicator)
        {
            indicator?.SetBinding(IndicatorView.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
            indicator?.SetBinding(IndicatorView.PositionProperty, new Binding(nameof(Position), BindingMode.TwoWay, source: this));
        }
    }

    public class IndicatorView : View
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(IndicatorView), 0, BindingMode.TwoWay);
        public static readonly BindableProperty CountProperty = BindableProperty.Create(nameof(Count), typeof(int), typeof(IndicatorView), 0);
        /// <summary>
        /// Count is worked out again only when ItemsSource itself is assigned, so adding to or
        /// removing from the same collection leaves it out of date in this stub; Xamarin.Forms'
        /// IndicatorView follows the collection's change events to keep Count current.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(IndicatorView), null,
            propertyChanged: (b, o, n) => b.SetValue(CountProperty, ((IEnumerable)n)?.Cast<object>().Count() ?? 0));
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);
        public static readonly BindableProperty SelectedIndicatorColorProperty = BindableProperty.Create(nameof(SelectedIndicatorColor), typeof(Color), typeof(IndicatorView),
            Color.Default);

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public int Count { get => (int)GetValue(CountProperty); set => SetValue(CountProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public Color SelectedIndicatorColor { get => (Color)GetValue(SelectedIndicatorColorProperty); set => SetValue(SelectedIndicatorColorProperty, value); }
    }
}
