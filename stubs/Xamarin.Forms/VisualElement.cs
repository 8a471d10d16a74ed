// Stands in for Xamarin.Forms (not served here): VisualElement and View (no drawing: sizes come from Layout(bounds), set by the device).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
    public interface IVisual
    {
    }

    public static class VisualMarker
    {
        sealed class Marker : IVisual
        {
        }

        public static IVisual Default { get; } = new Marker();
        public static IVisual MatchParent { get; } = new Marker();
        public static IVisual Material { get; } = new Marker();
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true,
            coerceValue: (b, v) => ((VisualElement)b).CoerceIsEnabled((bool)v));
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((VisualElement)b).OnStyleChanged((Style)o, (Style)n));
        public static readonly BindableProperty VisualProperty = BindableProperty.Create(nameof(Visual), typeof(IVisual), typeof(VisualElement), VisualMarker.MatchParent);
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);

        static VisualElement _focused;

        bool _isEnabledExplicit = true;
        ResourceDictionary _resources;
        ObservableCollection<Behavior> _behaviors;
        ObservableCollection<TriggerBase> _triggers;

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }

        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }

        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public IVisual Visual { get => (IVisual)GetValue(VisualProperty); set => SetValue(VisualProperty, value); }

        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);

        public ResourceDictionary Resources { get => _resources ?? (_resources = new ResourceDictionary()); set => _resources = value; }

        internal ResourceDictionary ResourcesOrNull => _resources;

        public IList<Behavior> Behaviors
        {
            get
            {
                if (_behaviors == null)
                {
                    _behaviors = new ObservableCollection<Behavior>();
                    _behaviors.CollectionChanged += (s, e) =>
                    {
                        foreach (Behavior behavior in e.OldItems ?? Array.Empty<Behavior>())
                        {
                            behavior.DetachFrom(this);
                        }
                        foreach (Behavior behavior in e.NewItems ?? Array.Empty<Behavior>())
                        {
                            behavior.AttachTo(this);
                        }
                    };
                }
                return _behaviors;
            }
        }

        public IList<TriggerBase> Triggers
        {
            get
            {
                if (_triggers == null)
                {
                    _triggers = new ObservableCollection<TriggerBase>();
                    _triggers.CollectionChanged += (s, e) =>
                    {
                        foreach (TriggerBase trigger in e.OldItems ?? Array.Empty<TriggerBase>())
                        {
                            trigger.DetachFrom(this);
                        }
                        foreach (TriggerBase trigger in e.NewItems ?? Array.Empty<TriggerBase>())
                        {
                            trigger.AttachTo(this);
                        }
                    };
                }
                return _triggers;
            }
        }

        protected virtual bool IsEnabledCore => _isEnabledExplicit;

        // Focus never fails here: the element that had the focus loses it, as on a device.
        public bool Focus()
        {
            if (_focused == this)
            {
                return true;
            }
            // In this stub, focus is tracked in one static field shared by all elements, so
            // focusing any element unfocuses the one before it and raises that element's Unfocused
            // event. In Xamarin.Forms, the platform renderer reports focus changes instead.
            _focused?.Unfocus();
            _focused = this;
            SetValueCore(IsFocusedProperty, true);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (_focused != this)
            {
                return;
            }
            _focused = null;
            SetValueCore(IsFocusedProperty, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        public void Layout(Rectangle bounds)
        {
            // Only the size of bounds is kept here. X and Y are dropped, and no SizeChanged event
            // is raised. Xamarin.Forms stores the whole rectangle as Bounds and raises SizeChanged
            // when the size changes.
            SetValueCore(WidthProperty, bounds.Width);
            SetValueCore(HeightProperty, bounds.Height);
            OnSizeAllocated(bounds.Width, bounds.Height);
        }

        protected virtual void OnSizeAllocated(double width, double height)
        {
        }

        protected void RefreshIsEnabledProperty() => RefreshValue(IsEnabledProperty);

        object CoerceIsEnabled(bool value)
        {
            _isEnabledExplicit = value;
            return IsEnabledCore;
        }

        void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            var newSetters = newStyle?.AllSetters() ?? new Dictionary<BindableProperty, object>();
            foreach (var property in oldStyle?.AllSetters().Keys ?? (IEnumerable<BindableProperty>)Array.Empty<BindableProperty>())
            {
                if (!newSetters.ContainsKey(property))
                {
                    SetStyleValue(property, null, false);
                }
            }
            foreach (var setter in newSetters)
            {
                SetStyleValue(setter.Key, setter.Value, true);
            }
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        IList<IGestureRecognizer> _gestureRecognizers;

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }

        public IList<IGestureRecognizer> GestureRecognizers => _gestureRecognizers ?? (_gestureRecognizers = new LogicalCollection<IGestureRecognizer>(this));
    }
}
