// Stands in for Xamarin.Forms (not served here): bindable objects and properties, with layered values (local > trigger > style > default).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Every write runs through SetLayer: the value is converted by TryConvert and dropped if that
    /// fails, then validated and stored in one layer of the property's lazily made slot. Refresh
    /// then takes the highest set layer, applies CoerceValue and raises the changing and changed
    /// callbacks only when the result differs. An untouched property reads its default or
    /// DefaultValueCreator result, while BindingContext falls back to the inherited context and is
    /// compared by reference alone. A slot's binding gets each new effective value pushed back
    /// unless the value came from that binding.
    /// </summary>
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    public sealed class BindableProperty
    {
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isAttached)
        {
            if (defaultValue == null && returnType.IsValueType)
            {
                defaultValue = Activator.CreateInstance(returnType);
            }
            else if (defaultValue != null)
            {
                TryConvert(ref defaultValue, returnType);
            }
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            ValidateValue = validateValue;
            PropertyChanged = propertyChanged;
            PropertyChanging = propertyChanging;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsAttached = isAttached;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsAttached { get; }

        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal BindingPropertyChangingDelegate PropertyChanging { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true);
        }

        public override string ToString() => PropertyName;

        // Numbers, strings, enums and implicit operators, as XF's binding and setter conversions do.
        internal static bool TryConvert(ref object value, Type type)
        {
            if (value == null)
            {
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
            {
                return true;
            }
            try
            {
                if (target.IsEnum)
                {
                    value = value is string name ? Enum.Parse(target, name, true) : Enum.ToObject(target, value);
                    return true;
                }
                if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal) || target == typeof(string)))
                {
                    value = System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            var cast = FindImplicit(target, value.GetType(), target) ?? FindImplicit(value.GetType(), value.GetType(), target);
            if (cast == null)
            {
                return false;
            }
            value = cast.Invoke(null, new[] { value });
            return true;
        }

        static MethodInfo FindImplicit(Type owner, Type from, Type to)
        {
            foreach (var method in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name == "op_Implicit" && to.IsAssignableFrom(method.ReturnType)
                    && method.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                {
                    return method;
                }
            }
            return null;
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal const int StyleLayer = 0;
        internal const int TriggerLayer = 1;
        internal const int LocalLayer = 2;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, propertyChanged: (b, o, n) => b.BindingContextChangedCore());

        sealed class Slot
        {
            public readonly object[] Values = new object[3];
            public readonly bool[] Has = new bool[3];
            public object Default;
            public object Effective;
            public BindingBase Binding;
        }

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        object _inheritedContext;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext { get => GetValue(BindingContextProperty); set => SetValue(BindingContextProperty, value); }

        public object GetValue(BindableProperty property)
        {
            return GetSlot(property).Effective;
        }

        public void SetValue(BindableProperty property, object value)
        {
            SetLayer(property, LocalLayer, value, true, false, true);
        }

        public void ClearValue(BindableProperty property)
        {
            RemoveBinding(property);
            SetLayer(property, LocalLayer, null, false, false, false);
        }

        public bool IsSet(BindableProperty property)
        {
            return _slots.TryGetValue(property, out var slot) && (slot.Has[LocalLayer] || slot.Has[TriggerLayer] || slot.Has[StyleLayer]);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            RemoveBinding(targetProperty);
            if (binding.Target != null)
            {
                binding = binding.Clone();
            }
            GetSlot(targetProperty).Binding = binding;
            binding.Attach(this, targetProperty);
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (_slots.TryGetValue(property, out var slot) && slot.Binding != null)
            {
                slot.Binding.Detach();
                slot.Binding = null;
            }
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            var slot = bindable.GetSlot(BindingContextProperty);
            if (ReferenceEquals(bindable._inheritedContext, value) || (slot.Has[LocalLayer] && slot.Binding == null))
            {
                return;
            }
            bindable._inheritedContext = value;
            if (slot.Binding != null)
            {
                slot.Binding.Update();
                return;
            }
            bindable.Refresh(BindingContextProperty, slot, false);
        }

        protected void ApplyBindings()
        {
            foreach (var slot in new List<Slot>(_slots.Values))
            {
                if (slot.Binding != null && slot.Binding.UsesContext)
                {
                    slot.Binding.Update();
                }
            }
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        internal object InheritedBindingContext => _inheritedContext;

        // Sets the local value without removing a OneWay binding (the platform's own updates).
        internal void SetValueCore(BindableProperty property, object value)
        {
            SetLayer(property, LocalLayer, value, true, false, false);
        }

        internal void SetFromBinding(BindableProperty property, object value)
        {
            SetLayer(property, LocalLayer, value, true, true, false);
        }

        internal void SetStyleValue(BindableProperty property, object value, bool set) => SetLayer(property, StyleLayer, value, set, false, false);

        internal void SetTriggerValue(BindableProperty property, object value, bool set) => SetLayer(property, TriggerLayer, value, set, false, false);

        // Re-runs coercion (e.g. IsEnabled against a command's CanExecute) without changing any stored value.
        internal void RefreshValue(BindableProperty property) => Refresh(property, GetSlot(property), false);

        internal void RefreshTemplateBindings()
        {
            foreach (var slot in new List<Slot>(_slots.Values))
            {
                if (slot.Binding is TemplateBinding)
                {
                    slot.Binding.Update();
                }
            }
        }

        void BindingContextChangedCore()
        {
            ApplyBindings();
            OnBindingContextChanged();
        }

        Slot GetSlot(BindableProperty property)
        {
            if (!_slots.TryGetValue(property, out var slot))
            {
                slot = new Slot();
                slot.Default = property.DefaultValueCreator != null ? property.DefaultValueCreator(this) : property.DefaultValue;
                slot.Effective = property == BindingContextProperty ? _inheritedContext : slot.Default;
                _slots[property] = slot;
            }
            return slot;
        }

        void SetLayer(BindableProperty property, int layer, object value, bool set, bool fromBinding, bool clearOneWay)
        {
            if (set)
            {
                if (!BindableProperty.TryConvert(ref value, property.ReturnType))
                {
                    return;
                }
                if (property.ValidateValue != null && !property.ValidateValue(this, value))
                {
                    throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
                }
            }
            var slot = GetSlot(property);
            if (set && slot.Has[layer] && Same(property, slot.Values[layer], value))
            {
                return;
            }
            if (clearOneWay && slot.Binding != null)
            {
                var mode = slot.Binding.RealMode(property);
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime)
                {
                    RemoveBinding(property);
                }
            }
            slot.Values[layer] = set ? value : null;
            slot.Has[layer] = set;
            Refresh(property, slot, fromBinding);
        }

        void Refresh(BindableProperty property, Slot slot, bool fromBinding)
        {
            object value = property == BindingContextProperty ? _inheritedContext : slot.Default;
            for (var layer = LocalLayer; layer >= StyleLayer; layer--)
            {
                if (slot.Has[layer])
                {
                    value = slot.Values[layer];
                    break;
                }
            }
            if (property.CoerceValue != null)
            {
                value = property.CoerceValue(this, value);
            }
            if (Same(property, slot.Effective, value))
            {
                return;
            }
            var old = slot.Effective;
            property.PropertyChanging?.Invoke(this, old, value);
            OnPropertyChanging(property.PropertyName);
            slot.Effective = value;
            if (!fromBinding && slot.Binding != null)
            {
                slot.Binding.PushBack(value);
            }
            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, old, value);
        }

        static bool Same(BindableProperty property, object a, object b)
        {
            return ReferenceEquals(a, b) || (property != BindingContextProperty && Equals(a, b));
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
        {
            self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
        }
    }
}
