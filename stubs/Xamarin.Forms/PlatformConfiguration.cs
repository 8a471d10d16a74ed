// Stands in for Xamarin.Forms (not served here): platform-specifics, stored as attached values on the element they configure.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    public interface IConfigPlatform
    {
    }

    public interface IConfigElement<out TElement> where TElement : Element
    {
        TElement Element { get; }
    }

    public interface IPlatformElementConfiguration<out TPlatform, out TElement> : IConfigElement<TElement>
        where TPlatform : IConfigPlatform
        where TElement : Element
    {
    }

    public interface IElementConfiguration<out TElement> where TElement : Element
    {
        IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform;
    }

    internal sealed class PlatformConfigurationRegistry<TElement> where TElement : Element
    {
        sealed class Configuration<TPlatform> : IPlatformElementConfiguration<TPlatform, TElement> where TPlatform : IConfigPlatform
        {
            public Configuration(TElement element) => Element = element;

            public TElement Element { get; }
        }

        readonly Dictionary<Type, object> _configurations = new Dictionary<Type, object>();
        readonly TElement _element;

        public PlatformConfigurationRegistry(TElement element) => _element = element;

        public IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform
        {
            if (!_configurations.TryGetValue(typeof(T), out var configuration))
            {
                _configurations[typeof(T)] = configuration = new Configuration<T>(_element);
            }
            return (IPlatformElementConfiguration<T, TElement>)configuration;
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android : IConfigPlatform
    {
    }

    public sealed class iOS : IConfigPlatform
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    using FormsElement = Xamarin.Forms.Application;
    using FormsTabbedPage = Xamarin.Forms.TabbedPage;

    public enum WindowSoftInputModeAdjust
    {
        Pan,
        Resize,
        Unspecified
    }

    public enum ToolbarPlacement
    {
        Default,
        Top,
        Bottom
    }

    public static class Application
    {
        public static readonly BindableProperty WindowSoftInputModeAdjustProperty = BindableProperty.CreateAttached("WindowSoftInputModeAdjust",
            typeof(WindowSoftInputModeAdjust), typeof(FormsElement), WindowSoftInputModeAdjust.Pan);

        public static IPlatformElementConfiguration<Android, FormsElement> UseWindowSoftInputModeAdjust(
            this IPlatformElementConfiguration<Android, FormsElement> config, WindowSoftInputModeAdjust value)
        {
            config.Element.SetValue(WindowSoftInputModeAdjustProperty, value);
            return config;
        }
    }

    public static class TabbedPage
    {
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.CreateAttached("ToolbarPlacement", typeof(ToolbarPlacement),
            typeof(FormsTabbedPage), ToolbarPlacement.Top);

        /// <summary>
        /// A second call here just replaces the placement, unlike Xamarin.Forms, which throws
        /// InvalidOperationException once a toolbar placement has already been set on the page.
        /// </summary>
        public static IPlatformElementConfiguration<Android, FormsTabbedPage> SetToolbarPlacement(
            this IPlatformElementConfiguration<Android, FormsTabbedPage> config, ToolbarPlacement value)
        {
            config.Element.SetValue(ToolbarPlacementProperty, value);
            return config;
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public enum StatusBarHiddenMode
    {
        Default,
        True,
        False
    }
}
