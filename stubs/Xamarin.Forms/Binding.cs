// Stands in for Xamarin.Forms (not served here): Binding and TemplateBinding, following INotifyPropertyChanged along dotted paths.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        static readonly Dictionary<(Type, string), PropertyInfo> Properties = new Dictionary<(Type, string), PropertyInfo>();

        readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions =
            new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object _leaf;

        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }

        internal BindableObject Target { get; private set; }
        internal BindableProperty TargetProperty { get; private set; }

        internal abstract string BindingPath { get; }
        internal abstract IValueConverter BindingConverter { get; }
        internal abstract object BindingConverterParameter { get; }
        internal abstract bool UsesContext { get; }

        internal abstract object ResolveSource();

        internal abstract BindingBase Clone();

        internal BindingMode RealMode(BindableProperty property) => Mode == BindingMode.Default ? property.DefaultBindingMode : Mode;

        internal void Attach(BindableObject target, BindableProperty property)
        {
            Target = target;
            TargetProperty = property;
            Update();
            if (Target != null && RealMode(property) == BindingMode.OneWayToSource)
            {
                PushBack(target.GetValue(property));
            }
        }

        internal void Detach()
        {
            Unsubscribe();
            Target = null;
            TargetProperty = null;
            _leaf = null;
        }

        // Re-reads the whole path from its source and pushes the value to the target.
        internal void Update()
        {
            var target = Target;
            if (target == null)
            {
                return;
            }
            var property = TargetProperty;
            var mode = RealMode(property);
            Unsubscribe();
            _leaf = null;
            var parts = Parts(BindingPath);
            object current = ResolveSource();
            var found = true;
            for (var i = 0; i < parts.Length; i++)
            {
                if (current == null)
                {
                    found = false;
                    break;
                }
                if (mode != BindingMode.OneTime)
                {
                    Subscribe(current, parts[i]);
                }
                if (i == parts.Length - 1)
                {
                    _leaf = current;
                }
                var info = FindProperty(current.GetType(), parts[i]);
                if (info == null || info.GetMethod == null)
                {
                    found = false;
                    break;
                }
                current = info.GetValue(current);
            }
            if (mode == BindingMode.OneWayToSource)
            {
                return;
            }
            object value;
            if (found)
            {
                value = current;
                if (BindingConverter != null)
                {
                    value = BindingConverter.Convert(value, property.ReturnType, BindingConverterParameter, CultureInfo.CurrentUICulture);
                }
                if (value == null && TargetNullValue != null)
                {
                    value = TargetNullValue;
                }
                if (StringFormat != null && (property.ReturnType == typeof(string) || property.ReturnType == typeof(object)))
                {
                    value = string.Format(StringFormat, value);
                }
            }
            else
            {
                value = FallbackValue;
            }
            if (value == null)
            {
                value = property.DefaultValue;
            }
            if (BindableProperty.TryConvert(ref value, property.ReturnType))
            {
                target.SetFromBinding(property, value);
            }
        }

        // TwoWay / OneWayToSource: writes a target change back to the last object on the path.
        internal void PushBack(object value)
        {
            var property = TargetProperty;
            var parts = Parts(BindingPath);
            if (property == null || _leaf == null || parts.Length == 0)
            {
                return;
            }
            var mode = RealMode(property);
            if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource)
            {
                return;
            }
            var info = FindProperty(_leaf.GetType(), parts[parts.Length - 1]);
            if (info == null || info.SetMethod == null || !info.SetMethod.IsPublic)
            {
                return;
            }
            if (BindingConverter != null)
            {
                value = BindingConverter.ConvertBack(value, info.PropertyType, BindingConverterParameter, CultureInfo.CurrentUICulture);
            }
            if (BindableProperty.TryConvert(ref value, info.PropertyType))
            {
                info.SetValue(_leaf, value);
            }
        }

        void Subscribe(object source, string part)
        {
            if (source is INotifyPropertyChanged notifier)
            {
                PropertyChangedEventHandler handler = (sender, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part)
                    {
                        Update();
                    }
                };
                notifier.PropertyChanged += handler;
                _subscriptions.Add((notifier, handler));
            }
        }

        void Unsubscribe()
        {
            foreach (var (source, handler) in _subscriptions)
            {
                source.PropertyChanged -= handler;
            }
            _subscriptions.Clear();
        }

        /// <summary>
        /// Paths are split only on dots, and each part is looked up as a plain public property. An
        /// indexer part such as Items[0] is therefore never found, and Update falls back to
        /// FallbackValue. Xamarin.Forms binding paths do accept indexers.
        /// </summary>
        static string[] Parts(string path)
        {
            path = path?.Trim();
            if (string.IsNullOrEmpty(path) || path == ".")
            {
                return Array.Empty<string>();
            }
            return path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            lock (Properties)
            {
                if (!Properties.TryGetValue((type, name), out var info))
                {
                    for (var t = type; t != null && info == null; t = t.BaseType)
                    {
                        info = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    }
                    Properties[(type, name)] = info;
                }
                return info;
            }
        }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        internal override string BindingPath => Path;
        internal override IValueConverter BindingConverter => Converter;
        internal override object BindingConverterParameter => ConverterParameter;
        internal override bool UsesContext => Source == null;

        internal override object ResolveSource()
        {
            if (Source != null)
            {
                return Source;
            }
            return TargetProperty == BindableObject.BindingContextProperty ? Target.InheritedBindingContext : Target.BindingContext;
        }

        internal override BindingBase Clone()
        {
            return new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source)
            {
                TargetNullValue = TargetNullValue,
                FallbackValue = FallbackValue
            };
        }
    }

    // The source is the templated parent: the nearest page or view up the tree whose ControlTemplate built the target.
    public sealed class TemplateBinding : BindingBase
    {
        public TemplateBinding()
        {
        }

        public TemplateBinding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        internal override string BindingPath => Path;
        internal override IValueConverter BindingConverter => Converter;
        internal override object BindingConverterParameter => ConverterParameter;
        internal override bool UsesContext => false;

        internal override object ResolveSource()
        {
            for (var element = (Target as Element)?.Parent; element != null; element = element.Parent)
            {
                if (element is IControlTemplated templated && templated.ControlTemplate != null)
                {
                    return element;
                }
            }
            return null;
        }

        internal override BindingBase Clone()
        {
            return new TemplateBinding(Path, Mode, Converter, ConverterParameter, StringFormat);
        }
    }
}
