// Stands in for Xamarin.Forms (not served here): XAML values: markup extensions, resources, names and string conversions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    internal sealed partial class XamlBuilder
    {
        private object AttributeValue(string text, XElement context)
        {
            if (text.StartsWith("{}", StringComparison.Ordinal))
            {
                return text.Substring(2);
            }
            var trimmed = text.Trim();
            return trimmed.StartsWith("{", StringComparison.Ordinal) && trimmed.EndsWith("}", StringComparison.Ordinal) ? Markup(trimmed, context) : text;
        }

        private object ArgumentValue(string raw, XElement context)
        {
            raw = raw.Trim();
            if (raw.Length > 1 && raw[0] == '\'' && raw[raw.Length - 1] == '\'')
            {
                return raw.Substring(1, raw.Length - 2);
            }
            return raw.StartsWith("{", StringComparison.Ordinal) ? Markup(raw, context) : raw;
        }

        private object Markup(string text, XElement context)
        {
            var body = text.Substring(1, text.Length - 2).Trim();
            var end = 0;
            while (end < body.Length && !char.IsWhiteSpace(body[end]) && body[end] != ',')
            {
                end++;
            }
            var name = body.Substring(0, end);
            var positional = new List<string>();
            var named = new Dictionary<string, string>();
            for (var rest = body.Substring(end); rest.Trim().Length > 0;)
            {
                var comma = TopLevel(rest, ',');
                var part = comma < 0 ? rest : rest.Substring(0, comma);
                rest = comma < 0 ? "" : rest.Substring(comma + 1);
                var equals = TopLevel(part, '=');
                if (equals < 0)
                {
                    positional.Add(part);
                }
                else
                {
                    named[part.Substring(0, equals).Trim()] = part.Substring(equals + 1);
                }
            }
            object Arg(string key, int index)
            {
                var raw = named.TryGetValue(key, out var value) ? value : index >= 0 && index < positional.Count ? positional[index] : null;
                return raw == null ? null : ArgumentValue(raw, context);
            }

            var colon = name.IndexOf(':');
            var ns = (colon < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(name.Substring(0, colon)))?.NamespaceName ?? "";
            var local = name.Substring(colon + 1);
            if (ns == X.NamespaceName)
            {
                switch (local)
                {
                    case "Null":
                        return null;
                    case "Type":
                        return TypeOf((string)Arg("TypeName", 0), context);
                    case "Static":
                        return StaticMember((string)Arg("Member", 0), context);
                    case "Reference":
                        return FindName((string)Arg("Name", 0), context);
                }
            }
            else if (ns == FormsNs)
            {
                switch (local)
                {
                    case "Binding":
                        var mode = (string)Arg("Mode", -1);
                        return new Binding((string)Arg("Path", 0) ?? ".", mode == null ? BindingMode.Default : (BindingMode)Enum.Parse(typeof(BindingMode), mode, true),
                            (IValueConverter)Arg("Converter", -1), Arg("ConverterParameter", -1), (string)Arg("StringFormat", -1), Arg("Source", -1));
                    case "TemplateBinding":
                        return new TemplateBinding((string)Arg("Path", 0) ?? ".");
                    case "StaticResource":
                        return Resource((string)Arg("Key", 0), context);
                }
            }
            var type = ResolveType(ns, local + "Extension") ?? OwnerType(ns, local, context);
            var extension = Activator.CreateInstance(type);
            if (positional.Count > 0)
            {
                var content = type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name ?? throw Fail(context, $"{type} takes no positional argument");
                Assign(extension, null, content, ArgumentValue(positional[0], context), context);
            }
            foreach (var pair in named)
            {
                Assign(extension, null, pair.Key, ArgumentValue(pair.Value, context), context);
            }
            // The extension gets a null service provider, unlike Xamarin.Forms, which passes one
            // offering the target object, root object and type resolver. An extension that calls
            // GetService on it throws a NullReferenceException here.
            return extension is IMarkupExtension markup ? markup.ProvideValue(null) : extension;
        }

        private static int TopLevel(string text, char separator)
        {
            var depth = 0;
            var quoted = false;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '{')
                {
                    depth++;
                }
                else if (!quoted && c == '}')
                {
                    depth--;
                }
                else if (!quoted && depth == 0 && c == separator)
                {
                    return i;
                }
            }
            return -1;
        }

        // StaticResource: the element being built, its ancestors in this XAML (attached or not yet), those around the
        // template it comes from, their Parent chain, then the application.
        private object Resource(string key, XElement context)
        {
            var chain = _outer.Concat(_stack).ToList();
            foreach (var owner in chain.AsEnumerable().Reverse())
            {
                var resources = owner as ResourceDictionary ?? (owner as VisualElement)?.ResourcesOrNull ?? (owner as Application)?.ResourcesOrNull;
                if (resources != null && resources.TryGetValue(key, out var value))
                {
                    return value;
                }
            }
            object found = null;
            if ((chain.FirstOrDefault() as Element ?? Application.Current)?.TryGetResource(key, out found) == true)
            {
                return found;
            }
            throw Fail(context, $"StaticResource {key} not found");
        }

        private object FindName(string name, XElement context)
        {
            return _scopes.Select(s => s.FindByName(name)).FirstOrDefault(o => o != null) ?? throw Fail(context, $"x:Reference {name} not found");
        }

        private object StaticMember(string member, XElement context)
        {
            var dot = member.LastIndexOf('.');
            var type = TypeOf(member.Substring(0, dot), context);
            var name = member.Substring(dot + 1);
            var field = type.GetField(name, StaticMembers);
            if (field != null)
            {
                return field.GetValue(null);
            }
            return (type.GetProperty(name, StaticMembers) ?? throw Fail(context, $"No static member {member}")).GetValue(null);
        }

        // Setter.Property / Trigger.Property: "Name" on the nearest TargetType (Style, Trigger) or element type, or "Owner.Name".
        private BindableProperty BindablePropertyOf(string name, XElement context)
        {
            var dot = name.LastIndexOf('.');
            var owners = dot >= 0 ? new[] { TypeOf(name.Substring(0, dot), context) }
                : _stack.AsEnumerable().Reverse().Select(o => o.GetType().GetProperty("TargetType")?.GetValue(o) as Type ?? o.GetType());
            return owners.Select(t => t.GetField(name.Substring(dot + 1) + "Property", StaticMembers)?.GetValue(null)).OfType<BindableProperty>().FirstOrDefault()
                ?? throw Fail(context, $"No bindable property {name}");
        }

        private object Convert(object value, Type type, XElement context)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is string text)
            {
                return FromString(text, type, context);
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            var cast = Implicit(value.GetType(), target);
            if (cast != null)
            {
                return cast.Invoke(null, new[] { value });
            }
            return value is IConvertible && (target.IsPrimitive || target == typeof(decimal)) ? System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture) : value;
        }

        /// <summary>
        /// Strings are converted through the built-in cases below, implicit operators from string,
        /// public static fields or properties, and a static Parse(string). TypeConverter attributes
        /// on the target type or property are never read, whereas Xamarin.Forms consults them
        /// first.
        /// </summary>
        private object FromString(string text, Type type, XElement context)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            var s = text.Trim();
            if (target == typeof(string) || target == typeof(object))
            {
                return text;
            }
            if (target.IsEnum)
            {
                return Enum.Parse(target, s, true);
            }
            if (target.IsPrimitive || target == typeof(decimal))
            {
                return System.Convert.ChangeType(s, target, CultureInfo.InvariantCulture);
            }
            if (target == typeof(TimeSpan))
            {
                return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            }
            if (target == typeof(Uri))
            {
                return new Uri(s, UriKind.RelativeOrAbsolute);
            }
            if (target == typeof(Type))
            {
                return TypeOf(s, context);
            }
            if (target == typeof(BindableProperty))
            {
                return BindablePropertyOf(s, context);
            }
            if (target == typeof(Thickness))
            {
                var n = Numbers(s);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (target == typeof(Rectangle))
            {
                var n = Numbers(s);
                return new Rectangle(n[0], n[1], n[2], n[3]);
            }
            if (target == typeof(GridLength))
            {
                return s.Equals("auto", StringComparison.OrdinalIgnoreCase) ? GridLength.Auto
                    : s.EndsWith("*", StringComparison.Ordinal) ? new GridLength(s.Length == 1 ? 1 : Number(s.TrimEnd('*')), GridUnitType.Star)
                    : new GridLength(Number(s), GridUnitType.Absolute);
            }
            if (target == typeof(Color) && s.StartsWith("#", StringComparison.Ordinal))
            {
                return Hex(s.Substring(1));
            }
            // ImageSource / FileImageSource from a file name or URI
            var cast = Implicit(typeof(string), target);
            if (cast != null)
            {
                return cast.Invoke(null, new object[] { s });
            }
            // Named values: Color.Red, LayoutOptions.CenterAndExpand, Keyboard.Email ...
            var member = target.GetMember(s, MemberTypes.Field | MemberTypes.Property, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).FirstOrDefault();
            if (member is FieldInfo field && target.IsAssignableFrom(field.FieldType))
            {
                return field.GetValue(null);
            }
            if (member is PropertyInfo property && target.IsAssignableFrom(property.PropertyType))
            {
                return property.GetValue(null);
            }
            var parse = target.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null)
                ?? throw Fail(context, $"Cannot convert \"{text}\" to {type}");
            return parse.Invoke(null, new object[] { s });
        }

        private static MethodInfo Implicit(Type from, Type to)
        {
            return from.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(to.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
        }

        private static double Number(string text)
        {
            return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static double[] Numbers(string text)
        {
            return text.Split(',').Select(Number).ToArray();
        }

        // #RGB, #ARGB, #RRGGBB, #AARRGGBB
        private static Color Hex(string hex)
        {
            if (hex.Length <= 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            if (hex.Length == 6)
            {
                hex = "FF" + hex;
            }
            var v = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
        }
    }
}
