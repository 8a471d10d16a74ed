// Stands in for Xamarin.Forms (not served here): the logical element tree, name scopes, resources lookup and effects.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element) => Element = element;

        public Element Element { get; }
    }

    public abstract class Element : BindableObject
    {
        readonly List<Element> _logicalChildren = new List<Element>();
        Element _parent;
        ObservableCollection<Effect> _effects;

        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;
        public event EventHandler<ElementEventArgs> DescendantAdded;
        public event EventHandler<ElementEventArgs> DescendantRemoved;

        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value)
                {
                    return;
                }
                OnPropertyChanging();
                _parent = value;
                SetInheritedBindingContext(this, value?.BindingContext);
                RefreshTemplateBindings();
                OnParentSet();
                OnPropertyChanged();
            }
        }

        public IList<Effect> Effects
        {
            get
            {
                if (_effects == null)
                {
                    _effects = new ObservableCollection<Effect>();
                    _effects.CollectionChanged += (s, e) =>
                    {
                        foreach (Effect effect in e.NewItems ?? Array.Empty<Effect>())
                        {
                            effect.Element = this;
                        }
                        foreach (Effect effect in e.OldItems ?? Array.Empty<Effect>())
                        {
                            effect.SendDetached();
                            effect.Element = null;
                        }
                    };
                }
                return _effects;
            }
        }

        internal IReadOnlyList<Element> LogicalChildren => _logicalChildren;

        public IEnumerable<Element> Descendants()
        {
            foreach (var child in _logicalChildren.ToArray())
            {
                yield return child;
                foreach (var descendant in child.Descendants())
                {
                    yield return descendant;
                }
            }
        }

        public object FindByName(string name)
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                var scope = NameScope.GetNameScope(element);
                if (scope != null)
                {
                    return scope.FindByName(name);
                }
            }
            // When no element up the parent chain has a name scope this stub returns null, whereas
            // Xamarin.Forms' Element.FindByName throws InvalidOperationException in that case.
            return null;
        }

        protected virtual void OnParentSet()
        {
        }

        protected virtual void OnChildAdded(Element child)
        {
            ChildAdded?.Invoke(this, new ElementEventArgs(child));
            OnDescendantAdded(child);
            foreach (var descendant in child.Descendants())
            {
                OnDescendantAdded(descendant);
            }
        }

        protected virtual void OnChildRemoved(Element child)
        {
            ChildRemoved?.Invoke(this, new ElementEventArgs(child));
            OnDescendantRemoved(child);
            foreach (var descendant in child.Descendants())
            {
                OnDescendantRemoved(descendant);
            }
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in _logicalChildren.ToArray())
            {
                SetInheritedBindingContext(child, BindingContext);
            }
            base.OnBindingContextChanged();
        }

        internal void AddLogicalChild(Element child, int index = -1)
        {
            if (child == null)
            {
                return;
            }
            if (index < 0 || index > _logicalChildren.Count)
            {
                _logicalChildren.Add(child);
            }
            else
            {
                _logicalChildren.Insert(index, child);
            }
            child.Parent = this;
            OnChildAdded(child);
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null || !_logicalChildren.Remove(child))
            {
                return;
            }
            if (child.Parent == this)
            {
                child.Parent = null;
            }
            OnChildRemoved(child);
        }

        internal void ReplaceLogicalChild(Element oldChild, Element newChild)
        {
            RemoveLogicalChild(oldChild);
            AddLogicalChild(newChild);
        }

        // Resources from this element up through its parents, then the application's.
        internal bool TryGetResource(string key, out object value)
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                var resources = element is VisualElement visual ? visual.ResourcesOrNull : (element as Application)?.ResourcesOrNull;
                if (resources != null && resources.TryGetValue(key, out value))
                {
                    return true;
                }
            }
            var application = Application.Current?.ResourcesOrNull;
            if (application != null && application.TryGetValue(key, out value))
            {
                return true;
            }
            value = null;
            return false;
        }

        void OnDescendantAdded(Element child)
        {
            DescendantAdded?.Invoke(this, new ElementEventArgs(child));
            _parent?.OnDescendantAdded(child);
        }

        void OnDescendantRemoved(Element child)
        {
            DescendantRemoved?.Invoke(this, new ElementEventArgs(child));
            _parent?.OnDescendantRemoved(child);
        }
    }

    // Children collections that keep the logical tree in step (layout children, toolbar items, gesture recognizers...).
    internal sealed class LogicalCollection<T> : ObservableCollection<T>
    {
        readonly Element _owner;
        readonly Action<T, bool> _changed;

        public LogicalCollection(Element owner, Action<T, bool> changed = null)
        {
            _owner = owner;
            _changed = changed;
        }

        protected override void ClearItems()
        {
            var old = new List<T>(this);
            base.ClearItems();
            foreach (var item in old)
            {
                Removed(item);
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Reset)
            {
                foreach (T item in e.OldItems ?? Array.Empty<T>())
                {
                    Removed(item);
                }
                foreach (T item in e.NewItems ?? Array.Empty<T>())
                {
                    _owner.AddLogicalChild(item as Element);
                    _changed?.Invoke(item, true);
                }
            }
            base.OnCollectionChanged(e);
        }

        void Removed(T item)
        {
            _owner.RemoveLogicalChild(item as Element);
            _changed?.Invoke(item, false);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return element.FindByName(name) is T found ? found : default(T);
        }
    }

    public abstract class Effect
    {
        public Element Element { get; internal set; }
        public bool IsAttached { get; private set; }
        public string ResolveId { get; internal set; }

        protected abstract void OnAttached();

        protected abstract void OnDetached();

        public void SendAttached()
        {
            if (IsAttached)
            {
                return;
            }
            OnAttached();
            IsAttached = true;
        }

        public void SendDetached()
        {
            if (!IsAttached)
            {
                return;
            }
            OnDetached();
            IsAttached = false;
        }
    }

    public class RoutingEffect : Effect
    {
        /// <summary>
        /// This stub only stores the id, and Inner stays null until it is set directly, so
        /// attaching and detaching do nothing until then; in Xamarin.Forms the RoutingEffect
        /// constructor resolves the inner effect registered under this id.
        /// </summary>
        protected RoutingEffect(string effectId) => ResolveId = effectId;

        public Effect Inner { get; set; }

        protected override void OnAttached() => Inner?.SendAttached();

        protected override void OnDetached() => Inner?.SendDetached();
    }

    public abstract class PlatformEffect<TContainer, TControl> : Effect
        where TContainer : class
        where TControl : class
    {
        public TContainer Container { get; private set; }
        public TControl Control { get; private set; }

        public void Attach(Element element, TContainer container, TControl control)
        {
            Element = element;
            Container = container;
            Control = control;
            SendAttached();
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);

        public object FindByName(string name) => _names.TryGetValue(name, out var found) ? found : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name))
            {
                throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            }
            _names[name] = scopedElement;
        }

        public void UnregisterName(string name) => _names.Remove(name);
    }

    public interface IPlatformServices
    {
        bool IsInvokeRequired { get; }
        void BeginInvokeOnMainThread(Action action);
        void OpenUriAction(Uri uri);
    }
}
