/*
 * Creates each page, cell and control whose XAML is embedded in the core assembly, and checks that
 * each of its x:Name fields is set. CoreApp runs once before any view is made. Each XAML root's
 * x:Class names the type to create. Construction errors and null fields go into one list, so a
 * single run reports every failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Amp.Forms.Ioc;
using Xunit;
using ZalraLin.Core;

namespace ZalraLin.Tests
{
    public class XamlPagesTests
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        private static readonly XNamespace Forms = "http://xamarin.com/schemas/2014/forms";

        [Fact]
        public void Every_page_cell_and_control_of_the_core_builds_from_its_xaml_with_its_named_fields()
        {
            CoreApp.Start();
            var assembly = typeof(App).Assembly;
            var roots = assembly.GetManifestResourceNames().Where(name => name.EndsWith(".xaml"))
                .Select(name => XDocument.Load(assembly.GetManifestResourceStream(name)).Root).ToList();
            var failures = new List<string>();
            foreach (var root in roots)
            {
                // Passing true makes a missing x:Class type throw here, outside the try, so that
                // case fails the test at once instead of being listed.
                var type = assembly.GetType((string)root.Attribute(X + "Class"), true);
                try
                {
                    var view = Activator.CreateInstance(type);
                    // A name with no matching private instance field also gives null through ?.
                    // and is reported.
                    failures.AddRange(Names(root).Where(name => type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(view) == null)
                        .Select(name => $"{type.Name}.{name} is null"));
                }
                catch (Exception ex)
                {
                    failures.Add($"{type.Name}: {ex.GetBaseException().Message}");
                }
            }

            // Fails the test if the resource filter matches almost nothing, so it cannot pass with
            // no pages checked.
            Assert.True(roots.Count > 30, $"{roots.Count} XAML files embedded");
            Assert.False(failures.Any(), string.Join(Environment.NewLine, failures));
        }

        // The x:Name values outside data and control templates: the generated fields.
        private static IEnumerable<string> Names(XElement element)
        {
            // Takes the element's own x:Name, then recurses into its children but skips whole
            // template subtrees.
            return new[] { (string)element.Attribute(X + "Name") }.Where(name => name != null)
                .Concat(element.Elements().Where(child => child.Name != Forms + "DataTemplate" && child.Name != Forms + "ControlTemplate").SelectMany(Names));
        }
    }

    // The container and the App (its resources) the core's views need, built once.
    internal static class CoreApp
    {
        private static readonly Lazy<App> App = new Lazy<App>(() =>
        {
            // Each test run gets a new random path under the temp folder.
            AppContainer.Build(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), CoreModule.InitCoreModule);
            return new App();
        });

        public static App Start() => App.Value;
    }
}
