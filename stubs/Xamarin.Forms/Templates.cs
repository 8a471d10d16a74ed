// Stands in for Xamarin.Forms (not served here): data templates, template selectors and control templates.
using System;

namespace Xamarin.Forms
{
    public class ElementTemplate
    {
        readonly Func<object> _loadTemplate;

        internal ElementTemplate()
        {
        }

        internal ElementTemplate(Func<object> loadTemplate) => _loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));

        /// <summary>
        /// A null type is not rejected here, unlike Xamarin.Forms, whose constructor throws
        /// ArgumentNullException; in this stub the failure comes later, from
        /// Activator.CreateInstance inside CreateContent.
        /// </summary>
        internal ElementTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
        }

        public virtual object CreateContent()
        {
            if (_loadTemplate == null)
            {
                throw new InvalidOperationException("This template has no content to create.");
            }
            return _loadTemplate();
        }
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate)
        {
        }

        public DataTemplate(Type type) : base(type)
        {
        }

        // The template for an item, through a selector when there is one.
        internal object CreateFor(object item, BindableObject container)
        {
            var template = this is DataTemplateSelector selector ? selector.SelectTemplate(item, container) : this;
            return template?.CreateContent();
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var template = OnSelectTemplate(item, container);
            if (template is DataTemplateSelector)
            {
                throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            }
            return template;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);

        public override object CreateContent()
        {
            throw new InvalidOperationException("Cannot call CreateContent directly on a DataTemplateSelector");
        }
    }

    public class ControlTemplate : ElementTemplate
    {
        public ControlTemplate(Func<object> createTemplate) : base(createTemplate)
        {
        }

        public ControlTemplate(Type type) : base(type)
        {
        }
    }

    internal interface IControlTemplated
    {
        ControlTemplate ControlTemplate { get; }
    }

    // Builds a ControlTemplate's tree as the only logical child of its owner (a TemplatedPage or TemplatedView).
    internal static class TemplateUtilities
    {
        // Swaps the template's visual tree in for the owner's own content (or back, without a template).
        public static View Apply(Element owner, View oldRoot, ControlTemplate template, View content)
        {
            owner.RemoveLogicalChild(oldRoot);
            owner.RemoveLogicalChild(content);
            if (template == null)
            {
                owner.AddLogicalChild(content);
                return null;
            }
            var root = (View)template.CreateContent();
            owner.AddLogicalChild(root, 0);
            root.RefreshTemplateBindings();
            foreach (var element in root.Descendants())
            {
                element.RefreshTemplateBindings();
            }
            return root;
        }
    }
}
