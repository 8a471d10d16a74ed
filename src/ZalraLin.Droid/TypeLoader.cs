using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalraLin.Droid
{
    public static class TypeLoader
    {
        // Each concrete class of the loaded app assemblies (those that know T) with each of its interfaces that derive from T.
        public static IEnumerable<KeyValuePair<Type, Type>> GetConcreteImplementations<T>()
        {
            var marker = typeof(T);
            // Assemblies that neither are T's own nor reference it are skipped before GetTypes. A
            // class gives one pair per interface; T itself never appears.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && (a == marker.Assembly || a.GetReferencedAssemblies().Any(r => r.Name == marker.Assembly.GetName().Name)))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsClass && !t.IsAbstract)
                .SelectMany(t => t.GetInterfaces().Where(i => i != marker && marker.IsAssignableFrom(i)).Select(i => new KeyValuePair<Type, Type>(i, t)));
        }
    }
}
