// Stands in for Xamarin.Forms.Platform.Android (not served here): Forms.Init, the Forms activity that keeps the screen in step, renderers and platform effects.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using AButton = Android.Widget.Button;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;
using FormsTabbedPage = Xamarin.Forms.TabbedPage;

namespace Xamarin.Forms
{
    public static class Forms
    {
        internal static Context Context { get; set; }

        // Installs the device behind Xamarin.Forms.Device: its main thread and its URI opener.
        public static void Init(Context activity, Bundle bundle)
        {
            // Only the context and the device services are set here; the library's Init also
            // registers its renderers and device information.
            Context = activity;
            Device.PlatformServices = new PhoneServices();
        }

        sealed class PhoneServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Phone.IsMainThread;

            public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);

            public void OpenUriAction(Uri uri) => Phone.OpenUri(uri);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application _application;
        bool _started;
        bool _resumed;

        internal ScreenKeeper Keeper { get; private set; }

        protected void LoadApplication(Application application)
        {
            if (Forms.Context == null)
            {
                throw new InvalidOperationException("You MUST call Xamarin.Forms.Forms.Init(); prior to LoadApplication.");
            }
            Keeper?.Detach();
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            Keeper = new ScreenKeeper(application, this);
            if (_resumed)
            {
                Keeper.Activate();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Start goes out once only; this stub sends no Resume when the activity comes back
            // after a stop, which the library does.
            if (!_started && _application != null)
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            _resumed = true;
            Keeper?.Activate();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _resumed = false;
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Keeper?.Detach();
        }
    }

    // Shows the application's visible pages: sends Appearing/Disappearing as they come and go, creates the exported renderers and effects
    // for what is on screen, and prints each new screen.
    sealed class ScreenKeeper
    {
        readonly Application _application;
        readonly Context _context;
        readonly Dictionary<Type, Type> _rendererTypes = new Dictionary<Type, Type>();
        readonly Dictionary<string, Type> _effectTypes = new Dictionary<string, Type>();
        readonly ConditionalWeakTable<Element, object> _renderers = new ConditionalWeakTable<Element, object>();
        readonly ConditionalWeakTable<Element, ViewGroup> _containers = new ConditionalWeakTable<Element, ViewGroup>();
        readonly HashSet<Page> _watched = new HashSet<Page>();
        readonly List<Page> _shown = new List<Page>();
        List<Page> _chain = new List<Page>();
        bool _active;
        bool _refreshing;
        bool _again;

        public ScreenKeeper(Application application, Context context)
        {
            _application = application;
            _context = context;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Append(Phone.Apk).Distinct()
                .Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == typeof(Element).Assembly.GetName().Name));
            foreach (var assembly in assemblies)
            {
                foreach (var export in assembly.GetCustomAttributes<ExportRendererAttribute>())
                {
                    _rendererTypes[export.HandlerType] = export.TargetType;
                }
                var group = assembly.GetCustomAttribute<ResolutionGroupNameAttribute>()?.ShortName;
                foreach (var export in assembly.GetCustomAttributes<ExportEffectAttribute>())
                {
                    _effectTypes[$"{group}.{export.Id}"] = export.Type;
                }
            }
            application.PropertyChanged += OnApplicationChanged;
            application.ModalPushed += OnModalChanged;
            application.ModalPopped += OnModalChanged;
            application.DescendantAdded += OnDescendantAdded;
        }

        public object RendererFor(Element element) => _renderers.TryGetValue(element, out var renderer) ? renderer : null;

        public void Activate()
        {
            _active = true;
            Refresh();
        }

        public void Detach()
        {
            _active = false;
            _application.PropertyChanged -= OnApplicationChanged;
            _application.ModalPushed -= OnModalChanged;
            _application.ModalPopped -= OnModalChanged;
            _application.DescendantAdded -= OnDescendantAdded;
            foreach (var page in _watched)
            {
                page.PropertyChanged -= OnPageChanged;
                if (page is NavigationPage navigation)
                {
                    navigation.Pushed -= OnNavigated;
                    navigation.Popped -= OnNavigated;
                    navigation.PoppedToRoot -= OnNavigated;
                }
                if (page is MultiPage<Page> multi)
                {
                    multi.CurrentPageChanged -= OnCurrentPageChanged;
                }
            }
            _watched.Clear();
        }

        void Refresh()
        {
            if (!Phone.IsMainThread)
            {
                Phone.Post(Refresh);
                return;
            }
            if (!_active)
            {
                return;
            }
            if (_refreshing)
            {
                _again = true;
                return;
            }
            _refreshing = true;
            try
            {
                do
                {
                    _again = false;
                    _chain = VisiblePages();
                    LayOut(_chain.FirstOrDefault());
                    foreach (var page in _shown.Where(p => !_chain.Contains(p)).Reverse().ToList())
                    {
                        _shown.Remove(page);
                        page.SendDisappearing();
                    }
                    foreach (var page in _chain)
                    {
                        Watch(page);
                        Ensure(page);
                    }
                    foreach (var element in _chain.LastOrDefault()?.Descendants() ?? Enumerable.Empty<Element>())
                    {
                        Ensure(element);
                    }
                    foreach (var page in _chain.Where(p => !_shown.Contains(p)).ToList())
                    {
                        if (_again)
                        {
                            break;
                        }
                        _shown.Add(page);
                        page.SendAppearing();
                    }
                }
                while (_again);
            }
            finally
            {
                _refreshing = false;
            }
            Phone.ShowScreen(Describe());
        }

        // The screen gives the shown root page its size in device-independent units; its layouts pass it down.
        static void LayOut(Page root)
        {
            var display = global::Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
            // The root gets the whole display, converted to device-independent units; in the
            // library its size comes from the activity's view, which the status and navigation
            // bars can make smaller.
            var screen = new Rectangle(0, 0, display.Width / display.Density, display.Height / display.Density);
            if (root != null && (root.Width != screen.Width || root.Height != screen.Height))
            {
                root.Layout(screen);
            }
        }

        // The top modal page (else the main page), then down through the current page of each navigation or multi page.
        List<Page> VisiblePages()
        {
            var chain = new List<Page>();
            for (var page = ModalStack.LastOrDefault() ?? _application.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                chain.Add(page);
            }
            return chain;
        }

        IReadOnlyList<Page> ModalStack => _application.MainPage?.Navigation.ModalStack ?? Array.Empty<Page>();

        string Describe()
        {
            if (_chain.Count == 0)
            {
                return Phone.Nothing;
            }
            var top = _chain[_chain.Count - 1];
            var text = top.GetType().Name + (string.IsNullOrEmpty(top.Title) ? "" : $" \"{top.Title}\"");
            if (_chain.Count > 1)
            {
                text += " in " + string.Join(" > ", _chain.Take(_chain.Count - 1).Select(p => p.GetType().Name));
            }
            if (ModalStack.Count > 0)
            {
                text += "; modal stack: " + string.Join(", ", ModalStack.Select(p => p.GetType().Name));
            }
            return text;
        }

        void Watch(Page page)
        {
            if (!_watched.Add(page))
            {
                return;
            }
            page.PropertyChanged += OnPageChanged;
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += OnNavigated;
                navigation.Popped += OnNavigated;
                navigation.PoppedToRoot += OnNavigated;
            }
            if (page is MultiPage<Page> multi)
            {
                multi.CurrentPageChanged += OnCurrentPageChanged;
            }
        }

        void OnApplicationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                Refresh();
            }
        }

        void OnModalChanged(object sender, ModalEventArgs e) => Refresh();

        void OnNavigated(object sender, NavigationEventArgs e) => Refresh();

        void OnCurrentPageChanged(object sender, EventArgs e) => Refresh();

        void OnPageChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Page.Title))
            {
                OnMainThread(() => Phone.ShowScreen(Describe()));
            }
        }

        void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            OnMainThread(() =>
            {
                for (var element = e.Element; element != null; element = element.Parent)
                {
                    if (_active && element == _chain.LastOrDefault())
                    {
                        Ensure(e.Element);
                        return;
                    }
                }
            });
        }

        static void OnMainThread(Action action)
        {
            if (Phone.IsMainThread)
            {
                action();
            }
            else
            {
                Phone.Post(action);
            }
        }

        // Once per element: the renderer exported for its type or nearest base type, then its routing effects.
        void Ensure(Element element)
        {
            if (_renderers.TryGetValue(element, out _))
            {
                return;
            }
            _renderers.Add(element, null);
            _renderers.AddOrUpdate(element, CreateRenderer(element));
            foreach (var effect in element.Effects.ToList())
            {
                Attach(element, effect);
            }
            if (element.Effects is INotifyCollectionChanged effects)
            {
                effects.CollectionChanged += (s, e) =>
                {
                    foreach (Effect effect in e.NewItems ?? Array.Empty<Effect>())
                    {
                        Attach(element, effect);
                    }
                };
            }
        }

        object CreateRenderer(Element element)
        {
            Type rendererType = null;
            for (var type = element.GetType(); type != null && !_rendererTypes.TryGetValue(type, out rendererType); type = type.BaseType)
            {
            }
            // Types without an exported renderer get none, whereas the library has built-in
            // renderers for its own pages, layouts and controls.
            if (rendererType == null)
            {
                return null;
            }
            object renderer;
            try
            {
                renderer = rendererType.GetConstructor(new[] { typeof(Context) }) != null
                    ? Activator.CreateInstance(rendererType, _context)
                    : Activator.CreateInstance(rendererType);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            (renderer as IRenderer)?.SetElement(element);
            return renderer;
        }

        void Attach(Element element, Effect effect)
        {
            // Only routing effects whose ResolveId matches an exported effect are attached; an
            // effect made by Effect.Resolve and added directly is ignored, where the library would
            // attach it.
            if (!(effect is RoutingEffect routing) || routing.Inner != null || !_effectTypes.TryGetValue(routing.ResolveId ?? "", out var type))
            {
                return;
            }
            var platformEffect = (PlatformEffect)Activator.CreateInstance(type);
            routing.Inner = platformEffect;
            var renderer = RendererFor(element);
            var container = renderer as ViewGroup ?? _containers.GetValue(element, DefaultContainer);
            platformEffect.Attach(element, container, (renderer as IRenderer)?.Control ?? container);
            routing.SendAttached();
        }

        // The native view of an element without an exported renderer; a tabbed page's holds its pager and, with bottom tabs, its navigation view.
        ViewGroup DefaultContainer(Element element)
        {
            var container = new ViewGroup(_context);
            if (element is FormsTabbedPage tabs)
            {
                var layout = new ViewGroup(_context);
                layout.AddView(new ViewGroup(_context));
                if ((ToolbarPlacement)tabs.GetValue(PlatformConfiguration.AndroidSpecific.TabbedPage.ToolbarPlacementProperty) == ToolbarPlacement.Bottom)
                {
                    layout.AddView(new BottomNavigationView(_context));
                }
                container.AddView(layout);
            }
            return container;
        }
    }

    interface IRenderer
    {
        AView Control { get; }

        void SetElement(Element element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementRenderer<TElement> : ViewGroup, IRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        protected VisualElementRenderer() : base(Forms.Context)
        {
        }

        public TElement Element { get; private set; }

        AView IRenderer.Control => NativeControl;

        internal virtual AView NativeControl => null;

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        void IRenderer.SetElement(Element element) => SetElement((TElement)element);

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        protected ViewRenderer()
        {
        }

        public TNativeView Control { get; private set; }

        internal override AView NativeControl => Control;

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    // The Forms button's taps (Button.SendClicked) reach the native button as clicks, so handlers on Control.Click run.
    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        public ButtonRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.Clicked -= OnClicked;
            }
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new AButton(Context));
                }
                e.NewElement.Clicked += OnClicked;
            }
        }

        /// <summary>
        /// This runs opposite to the library, where a tap on the native button makes the Forms
        /// button raise Clicked.
        /// </summary>
        void OnClicked(object sender, EventArgs e) => Control.PerformClick();
    }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
    {
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) => new AColor(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));

        static byte Channel(double value) => (byte)Math.Clamp(Math.Round(value * 255), 0, 255);
    }
}
