// Stands in for Xamarin.Forms (not served here): the XAML object builder behind LoadFromXaml (elements, properties, names, templates).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    internal sealed partial class XamlBuilder
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        private const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        private const BindingFlags StaticMembers = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        private static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>();

        private readonly Assembly _assembly;
        private readonly List<INameScope> _scopes;
        private readonly List<object> _outer;
        private readonly List<object> _stack = new List<object>();
        private readonly Dictionary<XElement, object> _objects = new Dictionary<XElement, object>();
        private readonly HashSet<XAttribute> _consumed = new HashSet<XAttribute>();

        private XamlBuilder(Assembly assembly, List<INameScope> scopes, List<object> outer)
        {
            _assembly = assembly;
            _scopes = scopes;
            _outer = outer;
        }

        public static void BuildRoot(Assembly assembly, XElement root, object view)
        {
            INameScope scope = new NameScope();
            if (view is BindableObject bindable)
            {
                NameScope.SetNameScope(bindable, scope);
            }
            var builder = new XamlBuilder(assembly, new List<INameScope> { scope }, new List<object>());
            builder.Create(root, view);
            builder.Apply(root);
        }

        private object BuildTemplateContent(XElement content)
        {
            INameScope scope = new NameScope();
            _scopes.Insert(0, scope);
            var obj = Create(content, null);
            if (obj is BindableObject bindable && NameScope.GetNameScope(bindable) == null)
            {
                NameScope.SetNameScope(bindable, scope);
            }
            return Built(content);
        }

        // Pass 1: every object of the document (outside templates) exists and every x:Name is registered
        // before any value is applied, so that {x:Reference} reaches names declared further down.
        private object Create(XElement element, object given)
        {
            if (element.Name.Namespace == X)
            {
                return null;
            }
            if (IsPropertyElement(element))
            {
                foreach (var child in element.Elements())
                {
                    Create(child, null);
                }
                return null;
            }
            var type = given?.GetType() ?? ElementType(element);
            var obj = given;
            if (obj == null)
            {
                obj = IsTemplate(type) ? Template(element, type) : Instantiate(type, element);
            }
            _objects[element] = obj;
            var name = (string)element.Attribute(X + "Name");
            if (name != null)
            {
                _scopes[0].RegisterName(name, obj);
            }
            if (!IsTemplate(obj.GetType()))
            {
                _stack.Add(obj);
                foreach (var child in element.Elements())
                {
                    Create(child, null);
                }
                _stack.RemoveAt(_stack.Count - 1);
            }
            return obj;
        }

        private object Template(XElement element, Type type)
        {
            var content = element.Elements().First();
            var scopes = _scopes.ToList();
            var outer = _outer.Concat(_stack).ToList();
            Func<object> load = () => new XamlBuilder(_assembly, scopes.ToList(), outer).BuildTemplateContent(content);
            return type == typeof(ControlTemplate) ? new ControlTemplate(load) : (object)new DataTemplate(load);
        }

        private object Instantiate(Type type, XElement element)
        {
            var arguments = element.Element(X + "Arguments");
            if (arguments != null)
            {
                var values = arguments.Elements().Select(Argument).ToArray();
                var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == values.Length)
                    ?? throw Fail(element, $"{type} has no constructor taking {values.Length} arguments");
                var parameters = ctor.GetParameters();
                return ctor.Invoke(values.Select((v, i) => Convert(v, parameters[i].ParameterType, element)).ToArray());
            }
            // Attributes named by a constructor parameter's [Parameter] (e.g. ListView CachingStrategy) go to that constructor.
            var noDefault = type.GetConstructor(Type.EmptyTypes) == null;
            foreach (var ctor in type.GetConstructors().Where(c => c.GetParameters().Length > 0).OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                var matched = parameters.Select(p => element.Attributes().FirstOrDefault(a => a.Name.Namespace == XNamespace.None
                    && string.Equals(a.Name.LocalName, p.GetCustomAttribute<ParameterAttribute>()?.Name ?? (noDefault ? p.Name : null), StringComparison.OrdinalIgnoreCase))).ToArray();
                if (matched.All(a => a != null))
                {
                    _consumed.UnionWith(matched);
                    return ctor.Invoke(matched.Select((a, i) => Convert(AttributeValue(a.Value, element), parameters[i].ParameterType, element)).ToArray());
                }
            }
            if (noDefault && !type.IsValueType)
            {
                throw Fail(element, $"{type} has no parameterless constructor");
            }
            return Activator.CreateInstance(type);
        }

        private object Argument(XElement element)
        {
            if (!element.HasElements && !element.HasAttributes)
            {
                return Convert(element.Value.Trim(), ElementType(element), element);
            }
            Create(element, null);
            return Built(element);
        }

        // Pass 2: attributes first, then property elements and content in document order; a child is complete before its parent gets it.
        private void Apply(XElement element)
        {
            var obj = _objects[element];
            if (IsTemplate(obj.GetType()))
            {
                return;
            }
            _stack.Add(obj);
            foreach (var attribute in element.Attributes().OrderBy(a => a.Name.LocalName != "Property").ToList())
            {
                var ns = attribute.Name.NamespaceName;
                var local = attribute.Name.LocalName;
                var dot = local.IndexOf('.');
                if (attribute.IsNamespaceDeclaration || _consumed.Contains(attribute) || attribute.Name.Namespace == X || (ns.Length > 0 && dot < 0))
                {
                    continue;
                }
                var owner = dot < 0 ? null : OwnerType(ns.Length == 0 ? element.GetDefaultNamespace().NamespaceName : ns, local.Substring(0, dot), element);
                Assign(obj, owner, local.Substring(dot + 1), AttributeValue(attribute.Value, element), element);
            }
            foreach (var child in element.Elements())
            {
                if (child.Name.Namespace == X)
                {
                    continue;
                }
                if (IsPropertyElement(child))
                {
                    var local = child.Name.LocalName;
                    var dot = local.IndexOf('.');
                    var owner = OwnerType(child.Name.NamespaceName, local.Substring(0, dot), child);
                    foreach (var value in child.Elements())
                    {
                        Assign(obj, owner, local.Substring(dot + 1), Built(value), value);
                    }
                    continue;
                }
                var contentProperty = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
                if (contentProperty != null)
                {
                    Assign(obj, null, contentProperty, Built(child), child);
                }
                else
                {
                    AddItem(obj, Built(child), child);
                }
            }
            _stack.RemoveAt(_stack.Count - 1);
        }

        private object Built(XElement element)
        {
            Apply(element);
            var obj = _objects[element];
            // The markup extension gets a null service provider in this stub, unlike
            // Xamarin.Forms, which passes one that offers the target object and property, a XAML
            // type resolver and the name scope. An extension that needs those services therefore
            // cannot find them here.
            return obj is IMarkupExtension extension ? extension.ProvideValue(null) : obj;
        }

        private static bool IsTemplate(Type type)
        {
            return type == typeof(DataTemplate) || type == typeof(ControlTemplate);
        }

        private static bool IsPropertyElement(XElement element)
        {
            return element.Name.LocalName.IndexOf('.') >= 0;
        }

        private Type OwnerType(string ns, string name, XElement context)
        {
            return ResolveType(ns, name) ?? throw Fail(context, $"Unknown type {name} ({ns})");
        }

        // Sets a property: through its BindableProperty when the owner has one (SetValue/SetBinding), else a static SetX
        // of an attached-property owner, else the CLR property; a value that does not fit a collection property is added to it.
        private void Assign(object target, Type owner, string name, object value, XElement context)
        {
            var property = (owner ?? target.GetType()).GetField(name + "Property", StaticMembers)?.GetValue(null) as BindableProperty;
            if (property != null && target is BindableObject bindable)
            {
                if (value is BindingBase binding)
                {
                    bindable.SetBinding(property, binding);
                }
                else if (!(value is string) && !Fits(value, property.ReturnType) && bindable.GetValue(property) is IEnumerable collection && !(collection is string))
                {
                    AddItem(collection, value, context);
                }
                else
                {
                    bindable.SetValue(property, Convert(value, property.ReturnType, context));
                }
                return;
            }
            var setter = owner?.GetMethods(StaticMembers).FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 2);
            if (setter != null)
            {
                setter.Invoke(null, new[] { target, Convert(value, setter.GetParameters()[1].ParameterType, context) });
                return;
            }
            var clr = FindProperty(target.GetType(), name) ?? throw Fail(context, $"No property {name} on {target.GetType()}");
            if (value is BindingBase)
            {
                throw Fail(context, $"{target.GetType()}.{name} is not a bindable property");
            }
            if (!(value is string) && !Fits(value, clr.PropertyType) && clr.CanRead)
            {
                var current = clr.GetValue(target);
                if (current == null && clr.CanWrite && typeof(IEnumerable).IsAssignableFrom(clr.PropertyType) && !clr.PropertyType.IsAbstract && !clr.PropertyType.IsInterface)
                {
                    current = Activator.CreateInstance(clr.PropertyType);
                    clr.SetValue(target, current);
                }
                if (current is IEnumerable collection && !(current is string))
                {
                    AddItem(collection, value, context);
                    return;
                }
            }
            var type = clr.PropertyType;
            if (type == typeof(object) && name == "Value" && target.GetType().GetProperty("Property")?.GetValue(target) is BindableProperty valueOf)
            {
                type = valueOf.ReturnType;
            }
            clr.SetValue(target, Convert(value, type, context));
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property;
                }
            }
            return null;
        }

        private static bool Fits(object value, Type type)
        {
            return value == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(value);
        }

        private void AddItem(object collection, object item, XElement context)
        {
            if (collection is ResourceDictionary resources)
            {
                var key = (string)context.Attribute(X + "Key") ?? (item as Style)?.TargetType.FullName
                    ?? throw Fail(context, "A resource needs an x:Key");
                resources.Add(key, item);
                return;
            }
            if (collection is IList list && !list.IsFixedSize)
            {
                list.Add(item);
                return;
            }
            var type = collection.GetType();
            var add = type.GetMethods().Concat(type.GetInterfaces().SelectMany(i => i.GetMethods()))
                .FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && Fits(item, m.GetParameters()[0].ParameterType))
                ?? throw Fail(context, $"{type} has no content property and cannot hold a {item?.GetType()}");
            add.Invoke(collection, new[] { item });
        }

        private Type ElementType(XElement element)
        {
            var type = OwnerType(element.Name.NamespaceName, element.Name.LocalName, element);
            var arguments = (string)element.Attribute(X + "TypeArguments");
            return arguments != null && type.IsGenericTypeDefinition
                ? type.MakeGenericType(arguments.Split(',').Select(a => TypeOf(a.Trim(), element)).ToArray())
                : type;
        }

        private Type TypeOf(string name, XElement context)
        {
            var colon = name.IndexOf(':');
            var ns = colon < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(name.Substring(0, colon));
            return OwnerType(ns?.NamespaceName ?? "", name.Substring(colon + 1), context);
        }

        private Type ResolveType(string ns, string name)
        {
            return _types.GetOrAdd(_assembly.FullName + "|" + ns + "|" + name, k => LoadType(ns, name));
        }

        private Type LoadType(string ns, string name)
        {
            if (ns == X.NamespaceName)
            {
                return Type.GetType("System." + name);
            }
            Assembly assembly;
            string clrNamespace;
            if (ns == FormsNs)
            {
                assembly = typeof(BindableObject).Assembly;
                clrNamespace = "Xamarin.Forms";
            }
            else if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                var parts = ns.Substring(14).Split(';');
                clrNamespace = parts[0].Trim();
                var assemblyName = parts.Skip(1).Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("assembly=", StringComparison.Ordinal))?.Substring(9);
                assembly = assemblyName == null ? _assembly
                    : AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName) ?? Assembly.Load(new AssemblyName(assemblyName));
            }
            else
            {
                // In this stub, XML namespaces other than the Forms URI, the x: URI and
                // clr-namespace resolve to no type, so an element in such a namespace ends in the
                // "Unknown type" error. Xamarin.Forms also resolves URIs that assemblies map to
                // CLR namespaces through XmlnsDefinitionAttribute.
                return null;
            }
            var fullName = clrNamespace + "." + name;
            return assembly.GetType(fullName) ?? assembly.GetTypes().FirstOrDefault(t => t.FullName.StartsWith(fullName + "`", StringComparison.Ordinal));
        }

        private Exception Fail(XElement element, string message)
        {
            var line = ((IXmlLineInfo)element).LineNumber;
            // This stub reports failures as an InvalidOperationException, with the x:Class and
            // line number written into the message. Xamarin.Forms throws XamlParseException
            // instead, which carries the line information as IXmlLineInfo.
            return new InvalidOperationException($"XAML {(string)element.Document?.Root.Attribute(X + "Class")}, line {line}: {message}");
        }
    }
}
