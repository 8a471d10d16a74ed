// Stands in for Xamarin.Forms (not served here): layouts, content views, frames, presenters and BindableLayout (layout passes are trivial: no measuring).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }

        public void ForceLayout()
        {
            if (Width >= 0 && Height >= 0)
            {
                var padding = Padding;
                LayoutChildren(padding.Left, padding.Top, Math.Max(0, Width - padding.HorizontalThickness), Math.Max(0, Height - padding.VerticalThickness));
            }
        }

        // Every visible child gets the whole area; AbsoluteLayout places its children by their bounds.
        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in LogicalChildren)
            {
                if (child is View view)
                {
                    view.Layout(new Rectangle(x, y, width, height));
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            ForceLayout();
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            ForceLayout();
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        IList<T> _children;

        public IList<T> Children => _children ?? (_children = new LogicalCollection<T>(this));
    }

    /// <summary>
    /// StackLayout adds no layout of its own, so every child is placed over the whole padded area,
    /// and Orientation and Spacing are stored but never read. Xamarin.Forms stacks the children one
    /// after another, separated by Spacing.
    /// </summary>
    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);

        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);

        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinitionCollection : List<ColumnDefinition>
    {
    }

    public sealed class RowDefinitionCollection : List<RowDefinition>
    {
    }

    /// <summary>
    /// Grid inherits the base layout pass, which gives every child the full padded area. Row,
    /// column, span, spacing and the row and column definitions are stored but never used for
    /// placement, unlike Xamarin.Forms, which arranges children in cells.
    /// </summary>
    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);

        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();

        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);

        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);

        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);

        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);

        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);

        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);

        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);

        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
    }

    public class AbsoluteLayout : Layout<View>
    {
        public const double AutoSize = -1;

        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout),
            new Rectangle(0, 0, AutoSize, AutoSize));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout),
            AbsoluteLayoutFlags.None);

        public static Rectangle GetLayoutBounds(BindableObject bindable) => (Rectangle)bindable.GetValue(LayoutBoundsProperty);

        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);

        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable) => (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty);

        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.SetValue(LayoutFlagsProperty, flags);

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in Children)
            {
                var bounds = GetLayoutBounds(child);
                var flags = GetLayoutFlags(child);
                var w = Size(flags.HasFlag(AbsoluteLayoutFlags.WidthProportional), bounds.Width, child.WidthRequest, width);
                var h = Size(flags.HasFlag(AbsoluteLayoutFlags.HeightProportional), bounds.Height, child.HeightRequest, height);
                var left = flags.HasFlag(AbsoluteLayoutFlags.XProportional) ? x + bounds.X * (width - w) : x + bounds.X;
                var top = flags.HasFlag(AbsoluteLayoutFlags.YProportional) ? y + bounds.Y * (height - h) : y + bounds.Y;
                child.Layout(new Rectangle(left, top, w, h));
            }
        }

        static double Size(bool proportional, double value, double request, double available)
        {
            if (proportional)
            {
                return value * available;
            }
            if (value >= 0)
            {
                return value;
            }
            // An AutoSize dimension is never measured here: it takes WidthRequest or HeightRequest
            // if that is zero or more, and otherwise the whole available size. Xamarin.Forms
            // measures the child instead. For example, with bounds width -1, WidthRequest -1 and
            // 300 available, the child gets 300.
            return request >= 0 ? request : available;
        }
    }

    /// <summary>
    /// The content gets the viewport's size from the base layout pass, so it is never larger than
    /// the view and nothing scrolls. In Xamarin.Forms the content can be measured beyond the
    /// viewport along the scroll orientation.
    /// </summary>
    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) => ((Element)b).ReplaceLogicalChild((Element)o, (Element)n));
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView),
            ScrollOrientation.Vertical);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    }

    public class TemplatedView : Layout, IControlTemplated
    {
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate),
            typeof(TemplatedView), null, propertyChanged: (b, o, n) => ((TemplatedView)b).OnControlTemplateChanged());

        View _templateRoot;

        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }

        internal virtual View TemplatedContent => null;

        void OnControlTemplateChanged() => _templateRoot = TemplateUtilities.Apply(this, _templateRoot, ControlTemplate, TemplatedContent);
    }

    [ContentProperty("Content")]
    public class ContentView : TemplatedView
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => ((ContentView)b).OnContentChanged((View)o, (View)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override View TemplatedContent => Content;

        void OnContentChanged(View oldContent, View newContent)
        {
            if (ControlTemplate == null)
            {
                ReplaceLogicalChild(oldContent, newContent);
            }
        }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty OutlineColorProperty = BorderColorProperty;
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);

        public Frame()
        {
            Padding = new Thickness(20);
        }

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color OutlineColor { get => BorderColor; set => BorderColor = value; }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    // Shows the templated parent's Content inside a ControlTemplate.
    public class ContentPresenter : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPresenter), null,
            propertyChanged: (b, o, n) => ((Element)b).ReplaceLogicalChild((Element)o, (Element)n));

        public ContentPresenter()
        {
            SetBinding(ContentProperty, new TemplateBinding(nameof(Content)));
        }

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b)?.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Controller(b)?.Regenerate());
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector),
            typeof(Layout<View>), null, propertyChanged: (b, o, n) => Controller(b)?.Regenerate());

        static readonly BindableProperty ControllerProperty = BindableProperty.CreateAttached("BindableLayoutController", typeof(ItemsController),
            typeof(Layout<View>), null, defaultValueCreator: b => b is Layout<View> layout ? new ItemsController(layout) : null);

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);

        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);

        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);

        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);

        public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);

        public static void SetItemTemplateSelector(BindableObject b, DataTemplateSelector value) => b.SetValue(ItemTemplateSelectorProperty, value);

        static ItemsController Controller(BindableObject b) => (ItemsController)b.GetValue(ControllerProperty);

        // Regenerates the layout's children from the items, each child's BindingContext being its item.
        sealed class ItemsController
        {
            readonly Layout<View> _layout;
            IEnumerable _source;

            public ItemsController(Layout<View> layout) => _layout = layout;

            public void SetSource(IEnumerable source)
            {
                if (_source is INotifyCollectionChanged oldNotifier)
                {
                    oldNotifier.CollectionChanged -= OnCollectionChanged;
                }
                _source = source;
                if (_source is INotifyCollectionChanged newNotifier)
                {
                    newNotifier.CollectionChanged += OnCollectionChanged;
                }
                Regenerate();
            }

            public void Regenerate()
            {
                _layout.Children.Clear();
                if (_source == null)
                {
                    return;
                }
                var template = (DataTemplate)GetItemTemplateSelector(_layout) ?? GetItemTemplate(_layout);
                foreach (var item in _source)
                {
                    var content = template?.CreateFor(item, _layout);
                    var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    _layout.Children.Add(view);
                }
            }

            /// <summary>
            /// Any collection change, whatever its action, clears all the children and recreates
            /// them from the whole source. Xamarin.Forms applies adds, removes and moves to the
            /// matching children only.
            /// </summary>
            void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Regenerate();
        }
    }
}
