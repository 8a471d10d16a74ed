/*
 * Builds one child view per item of ItemsSource from Template, and rebuilds all children whenever
 * ItemsSource is assigned a new value. Each child gets its item as BindingContext and a tap
 * recognizer that passes the item to Command. When ShowSeparators is true, a CellSeparator goes
 * between consecutive items but not after the last. Template and ShowSeparators should be set
 * before ItemsSource, because only changes to ItemsSource trigger the rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Amp.Forms.Commands;
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    public class BindableStackLayout<T> : StackLayout
    {
        public static readonly BindableProperty ShowSeparatorsProperty = BindableProperty.Create(nameof(ShowSeparators), typeof(bool), typeof(BindableStackLayout<T>), defaultValue: false, propertyChanged: null);

        public static readonly BindableProperty TemplateProperty = BindableProperty.Create(nameof(Template), typeof(DataTemplate), typeof(BindableStackLayout<T>), propertyChanged: null);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BindableStackLayout<T>), propertyChanged: null);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<T>), typeof(BindableStackLayout<T>), propertyChanged: OnItemsSourceChanged);

        public bool ShowSeparators
        {
            get => (bool)GetValue(ShowSeparatorsProperty);
            set => SetValue(ShowSeparatorsProperty, value);
        }

        public DataTemplate Template
        {
            get => (DataTemplate)GetValue(TemplateProperty);
            set => SetValue(TemplateProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public IEnumerable<T> ItemsSource
        {
            get => (IEnumerable<T>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public BindableStackLayout()
            : base()
        {
            Spacing = 0;
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (BindableStackLayout<T>)bindable;

            // Clearing first means a new or null source never leaves stale children behind.
            control.Children.Clear();

            if (control.ItemsSource == null)
            {
                return;
            }

            var index = 0;

            foreach (var item in control.ItemsSource)
            {
                // Template must be non-null and must produce a View before any items arrive.
                var child = control.Template.CreateContent() as View;
                child.BindingContext = item;
                // Both the execute and can-execute lambdas look up Command when the tap happens,
                // so assigning a different Command later takes effect without a rebuild. With no
                // Command set, CanExecute is false.
                child.GestureRecognizers.Add(new TapGestureRecognizer { Command = new AsyncCommand(_ => control.Command?.Execute(item), _ => control.Command?.CanExecute(item) ?? false) });
                control.Children.Add(child);
                // For example, three items give item, separator, item, separator, item. Count()
                // enumerates the source again on every pass.
                if (control.ShowSeparators && index + 1 < control.ItemsSource.Count())
                {
                    control.Children.Add(new CellSeparator());
                }
                ++index;
            }
        }
    }
}
