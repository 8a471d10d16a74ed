// Stands in for Xamarin.Forms (not served here): resources, styles, setters, property triggers and behaviors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public int Count => _values.Count;
        public ICollection<string> Keys => _values.Keys;
        public ICollection<object> Values => _values.Values;

        public object this[string key]
        {
            get
            {
                // Only this dictionary is searched in this stub; Xamarin.Forms also looks through
                // its MergedDictionaries before throwing KeyNotFoundException.
                if (_values.TryGetValue(key, out var value))
                {
                    return value;
                }
                throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            }
            set => _values[key] = value;
        }

        public void Add(string key, object value)
        {
            if (_values.ContainsKey(key))
            {
                throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            }
            _values.Add(key, value);
        }

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public bool TryGetValue(string key, out object value) => _values.TryGetValue(key, out value);

        public bool Remove(string key) => _values.Remove(key);

        public void Clear() => _values.Clear();

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        /// <summary>
        /// A null target type is accepted here; the Xamarin.Forms Style constructor throws
        /// ArgumentNullException for it.
        /// </summary>
        public Style(Type targetType) => TargetType = targetType;

        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        // Base styles first, so that a derived style's setter wins.
        internal Dictionary<BindableProperty, object> AllSetters()
        {
            var values = BasedOn?.AllSetters() ?? new Dictionary<BindableProperty, object>();
            foreach (var setter in Setters)
            {
                if (setter.Property != null)
                {
                    values[setter.Property] = setter.Value;
                }
            }
            return values;
        }
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public abstract class TriggerBase : BindableObject
    {
        readonly Dictionary<BindableObject, PropertyChangedEventHandler> _attached = new Dictionary<BindableObject, PropertyChangedEventHandler>();
        readonly HashSet<BindableObject> _active = new HashSet<BindableObject>();

        internal TriggerBase(Type targetType)
        {
            TargetType = targetType;
            var setters = new ObservableCollection<Setter>();
            setters.CollectionChanged += (s, e) => Reevaluate(true);
            Setters = setters;
        }

        public Type TargetType { get; }

        internal IList<Setter> Setters { get; }

        internal abstract bool IsTrue(BindableObject bindable);

        internal abstract bool Watches(string propertyName);

        internal void AttachTo(BindableObject bindable)
        {
            PropertyChangedEventHandler handler = (s, e) =>
            {
                if (Watches(e.PropertyName))
                {
                    Evaluate(bindable);
                }
            };
            _attached[bindable] = handler;
            bindable.PropertyChanged += handler;
            Evaluate(bindable);
        }

        internal void DetachFrom(BindableObject bindable)
        {
            if (_attached.TryGetValue(bindable, out var handler))
            {
                bindable.PropertyChanged -= handler;
                _attached.Remove(bindable);
            }
            if (_active.Remove(bindable))
            {
                Unapply(bindable);
            }
        }

        internal void Reevaluate(bool settersChanged)
        {
            foreach (var bindable in new List<BindableObject>(_attached.Keys))
            {
                if (settersChanged && _active.Remove(bindable))
                {
                    Unapply(bindable);
                }
                Evaluate(bindable);
            }
        }

        void Evaluate(BindableObject bindable)
        {
            var isTrue = IsTrue(bindable);
            if (isTrue && _active.Add(bindable))
            {
                foreach (var setter in Setters)
                {
                    if (setter.Property != null)
                    {
                        bindable.SetTriggerValue(setter.Property, setter.Value, true);
                    }
                }
            }
            else if (!isTrue && _active.Remove(bindable))
            {
                Unapply(bindable);
            }
        }

        void Unapply(BindableObject bindable)
        {
            foreach (var setter in Setters)
            {
                if (setter.Property != null)
                {
                    bindable.SetTriggerValue(setter.Property, null, false);
                }
            }
        }
    }

    [ContentProperty("Setters")]
    public sealed class Trigger : TriggerBase
    {
        BindableProperty _property;
        object _value;

        public Trigger([Parameter("TargetType")] Type targetType) : base(targetType)
        {
        }

        public BindableProperty Property
        {
            get => _property;
            // Changing Property or Value here just re-evaluates the attached objects;
            // Xamarin.Forms throws InvalidOperationException once the trigger has been applied.
            set
            {
                _property = value;
                Reevaluate(true);
            }
        }

        public object Value
        {
            get => _value;
            set
            {
                _value = value;
                Reevaluate(false);
            }
        }

        public new IList<Setter> Setters => base.Setters;

        internal override bool Watches(string propertyName) => _property != null && propertyName == _property.PropertyName;

        internal override bool IsTrue(BindableObject bindable)
        {
            if (_property == null)
            {
                return false;
            }
            var expected = _value;
            BindableProperty.TryConvert(ref expected, _property.ReturnType);
            return Equals(bindable.GetValue(_property), expected);
        }
    }

    public abstract class Behavior : BindableObject
    {
        protected Behavior() : this(typeof(BindableObject))
        {
        }

        internal Behavior(Type associatedType) => AssociatedType = associatedType;

        protected Type AssociatedType { get; }

        protected virtual void OnAttachedTo(BindableObject bindable)
        {
        }

        protected virtual void OnDetachingFrom(BindableObject bindable)
        {
        }

        /// <summary>
        /// This stub checks nothing: Xamarin.Forms throws ArgumentNullException for a null bindable
        /// and InvalidOperationException when it is not an AssociatedType, while here a wrong type
        /// surfaces only in Behavior&lt;T&gt;, as an InvalidCastException from its cast.
        /// </summary>
        internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);

        internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            OnDetachingFrom((T)bindable);
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }
}
