// Stands in for Xamarin.Forms (not served here): LoadFromXaml, which builds a page or view from its embedded .xaml at run time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        private static readonly ConcurrentDictionary<Assembly, Dictionary<string, XElement>> _index = new ConcurrentDictionary<Assembly, Dictionary<string, XElement>>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            // The page is found by matching x:Class among the assembly's embedded .xaml resources,
            // not through the XamlResourceId attributes that Xamarin.Forms uses.
            if (!_index.GetOrAdd(callingType.Assembly, Index).TryGetValue(callingType.FullName, out var root))
            {
                throw new InvalidOperationException($"No embedded .xaml with x:Class=\"{callingType.FullName}\" in {callingType.Assembly.GetName().Name}");
            }
            XamlBuilder.BuildRoot(callingType.Assembly, root, view);
            return view;
        }

        private static Dictionary<string, XElement> Index(Assembly assembly)
        {
            var index = new Dictionary<string, XElement>();
            foreach (var name in assembly.GetManifestResourceNames())
            {
                if (!name.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                {
                    var root = XDocument.Parse(reader.ReadToEnd(), LoadOptions.SetLineInfo).Root;
                    var cls = (string)root.Attribute(XamlBuilder.X + "Class");
                    if (cls != null)
                    {
                        index[cls] = root;
                    }
                }
            }
            return index;
        }
    }
}
