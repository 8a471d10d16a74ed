// Stands in for Xamarin.Forms (not served here): pages, NavigationPage, TabbedPage, INavigation and the Application with its modal stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface IPageContainer<out T> where T : Page
    {
        T CurrentPage { get; }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) => Page = page;

        public Page Page { get; }
    }

    public class PoppedToRootEventArgs : NavigationEventArgs
    {
        public PoppedToRootEventArgs(Page page, IEnumerable<Page> poppedPages) : base(page) => PoppedPages = poppedPages;

        public IEnumerable<Page> PoppedPages { get; }
    }

    public abstract class ModalEventArgs : EventArgs
    {
        protected ModalEventArgs(Page modal) => Modal = modal;

        public Page Modal { get; }
    }

    public class ModalPushingEventArgs : ModalEventArgs
    {
        public ModalPushingEventArgs(Page modal) : base(modal)
        {
        }
    }

    public class ModalPushedEventArgs : ModalEventArgs
    {
        public ModalPushedEventArgs(Page modal) : base(modal)
        {
        }
    }

    public class ModalPoppingEventArgs : ModalEventArgs
    {
        public ModalPoppingEventArgs(Page modal) : base(modal)
        {
        }

        public bool Cancel { get; set; }
    }

    public class ModalPoppedEventArgs : ModalEventArgs
    {
        public ModalPoppedEventArgs(Page modal) : base(modal)
        {
        }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty IconProperty = IconImageSourceProperty;
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);

        INavigation _navigation;
        IList<ToolbarItem> _toolbarItems;
        bool _hasAppeared;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public FileImageSource Icon { get => IconImageSource as FileImageSource; set => IconImageSource = value; }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }

        public IList<ToolbarItem> ToolbarItems => _toolbarItems ?? (_toolbarItems = new LogicalCollection<ToolbarItem>(this));

        public INavigation Navigation => _navigation ?? (_navigation = new PageNavigation(this));

        // Device entry points: the platform calls these as the page comes and goes; container pages pass them on to their current page.
        public void SendAppearing()
        {
            if (_hasAppeared)
            {
                return;
            }
            _hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            (this as IPageContainer<Page>)?.CurrentPage?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_hasAppeared)
            {
                return;
            }
            _hasAppeared = false;
            (this as IPageContainer<Page>)?.CurrentPage?.SendDisappearing();
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        // A modal page pops itself; any other page leaves the back press to the platform.
        protected virtual bool OnBackButtonPressed()
        {
            if (Parent is Application application && application.MainPage != this && application.ModalPages.Contains(this))
            {
                application.PopModal();
                return true;
            }
            return false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            LayoutChildren();
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            LayoutChildren();
        }

        void LayoutChildren()
        {
            if (Width < 0 || Height < 0)
            {
                return;
            }
            var area = new Rectangle(0, 0, Width, Height);
            // Every visual child is laid out over the page's full width and height, with no
            // Padding subtracted, unlike Xamarin.Forms, which lays children out inside the page's
            // padded container area.
            foreach (var child in LogicalChildren.OfType<VisualElement>().ToArray())
            {
                child.Layout(area);
            }
        }
    }

    public class TemplatedPage : Page, IControlTemplated
    {
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate),
            typeof(TemplatedPage), null, propertyChanged: (b, o, n) => ((TemplatedPage)b).OnControlTemplateChanged());

        View _templateRoot;

        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }

        internal virtual View TemplatedContent => null;

        void OnControlTemplateChanged() => _templateRoot = TemplateUtilities.Apply(this, _templateRoot, ControlTemplate, TemplatedContent);
    }

    [ContentProperty("Content")]
    public class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ((ContentPage)b).OnContentChanged((View)o, (View)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override View TemplatedContent => Content;

        void OnContentChanged(View oldContent, View newContent)
        {
            if (ControlTemplate == null)
            {
                ReplaceLogicalChild(oldContent, newContent);
            }
        }
    }

    public class NavigationPage : Page, IPageContainer<Page>
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(Page), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty CurrentPageProperty = BindableProperty.Create(nameof(CurrentPage), typeof(Page), typeof(NavigationPage), null);
        public static readonly BindableProperty RootPageProperty = BindableProperty.Create(nameof(RootPage), typeof(Page), typeof(NavigationPage), null);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            Add(root, _stack.Count);
        }

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;
        public event EventHandler<NavigationEventArgs> PoppedToRoot;

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }

        public Page CurrentPage => (Page)GetValue(CurrentPageProperty);
        public Page RootPage => (Page)GetValue(RootPageProperty);

        internal IReadOnlyList<Page> Stack => _stack;

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);

        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);

        public Task PushAsync(Page page) => PushAsync(page, true);

        /// <summary>
        /// Only a page already in this stack is refused. A page that has another parent is
        /// accepted, whereas Xamarin.Forms throws for any page that already has a parent. The
        /// animated flag is ignored, and the returned task is already complete.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            if (_stack.Contains(page))
            {
                throw new InvalidOperationException("Page must not already have a parent.");
            }
            Add(page, _stack.Count);
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (_stack.Count <= 1)
            {
                return Task.FromResult<Page>(null);
            }
            var page = _stack[_stack.Count - 1];
            Remove(page);
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            if (_stack.Count <= 1)
            {
                return Task.CompletedTask;
            }
            var popped = _stack.Skip(1).ToList();
            for (var i = popped.Count - 1; i >= 0; i--)
            {
                Remove(popped[i]);
            }
            PoppedToRoot?.Invoke(this, new PoppedToRootEventArgs(RootPage, popped));
            return Task.CompletedTask;
        }

        /// <summary>
        /// A page that is already in the stack is inserted again here without any check.
        /// Xamarin.Forms rejects that with an ArgumentException.
        /// </summary>
        internal void InsertPageBefore(Page page, Page before)
        {
            var index = _stack.IndexOf(before);
            if (index < 0)
            {
                throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            }
            Add(page, index);
        }

        internal void RemovePage(Page page)
        {
            if (page == CurrentPage && page == RootPage)
            {
                throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
            }
            if (page == CurrentPage)
            {
                PopAsync();
                return;
            }
            if (!_stack.Contains(page))
            {
                throw new ArgumentException("Page to remove must be contained on this Navigation Page");
            }
            Remove(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
            {
                return true;
            }
            if (_stack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        void Add(Page page, int index)
        {
            _stack.Insert(index, page);
            AddLogicalChild(page);
            UpdatePages();
        }

        void Remove(Page page)
        {
            _stack.Remove(page);
            RemoveLogicalChild(page);
            UpdatePages();
        }

        void UpdatePages()
        {
            SetValueCore(RootPageProperty, _stack.FirstOrDefault());
            SetValueCore(CurrentPageProperty, _stack.LastOrDefault());
        }
    }

    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page, IPageContainer<T> where T : Page
    {
        public static readonly BindableProperty CurrentPageProperty = BindableProperty.Create(nameof(CurrentPage), typeof(T), typeof(MultiPage<T>), null,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((MultiPage<T>)b).OnCurrentPageChanged());

        IList<T> _children;

        public event EventHandler CurrentPageChanged;

        public IList<T> Children => _children ?? (_children = new LogicalCollection<T>(this, OnChildChanged));

        public T CurrentPage { get => (T)GetValue(CurrentPageProperty); set => SetValue(CurrentPageProperty, value); }

        protected virtual void OnCurrentPageChanged()
        {
            CurrentPageChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }

        void OnChildChanged(T page, bool added)
        {
            if (added && CurrentPage == null)
            {
                CurrentPage = page;
            }
            else if (!added && CurrentPage == page)
            {
                CurrentPage = Children.FirstOrDefault();
            }
        }
    }

    public class TabbedPage : MultiPage<Page>, IElementConfiguration<TabbedPage>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);

        PlatformConfigurationRegistry<TabbedPage> _platformConfigurations;

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }

        public IPlatformElementConfiguration<T, TabbedPage> On<T>() where T : IConfigPlatform
        {
            return (_platformConfigurations ?? (_platformConfigurations = new PlatformConfigurationRegistry<TabbedPage>(this))).On<T>();
        }
    }

    // A page's INavigation: stack operations go to the nearest NavigationPage, modal ones to the application's single modal stack.
    sealed class PageNavigation : INavigation
    {
        readonly Page _page;

        public PageNavigation(Page page) => _page = page;

        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalPages ?? (IReadOnlyList<Page>)Array.Empty<Page>();

        public IReadOnlyList<Page> NavigationStack => Owner?.Stack ?? (IReadOnlyList<Page>)Array.Empty<Page>();

        NavigationPage Owner
        {
            get
            {
                for (Element element = _page; element != null; element = element.Parent)
                {
                    if (element is NavigationPage navigationPage)
                    {
                        return navigationPage;
                    }
                }
                return null;
            }
        }

        NavigationPage RequiredOwner => Owner ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        public void InsertPageBefore(Page page, Page before) => RequiredOwner.InsertPageBefore(page, before);

        public Task<Page> PopAsync() => RequiredOwner.PopAsync();

        public Task<Page> PopAsync(bool animated) => RequiredOwner.PopAsync(animated);

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(Application.Current.PopModal());

        public Task PopToRootAsync() => RequiredOwner.PopToRootAsync();

        public Task PopToRootAsync(bool animated) => RequiredOwner.PopToRootAsync(animated);

        public Task PushAsync(Page page) => RequiredOwner.PushAsync(page);

        public Task PushAsync(Page page, bool animated) => RequiredOwner.PushAsync(page, animated);

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        /// <summary>
        /// The animated flag is ignored, and the task is complete once the page is on the
        /// application's modal stack. Neither this page nor the page it covers is sent Appearing or
        /// Disappearing here.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            Application.Current.PushModal(page);
            return Task.CompletedTask;
        }

        public void RemovePage(Page page) => RequiredOwner.RemovePage(page);
    }

    public class Application : Element, IElementConfiguration<Application>
    {
        readonly List<Page> _modalPages = new List<Page>();
        readonly PlatformConfigurationRegistry<Application> _platformConfigurations;
        ResourceDictionary _resources;
        Page _mainPage;

        public Application()
        {
            _platformConfigurations = new PlatformConfigurationRegistry<Application>(this);
            Current = this;
        }

        public static Application Current { get; set; }

        public event EventHandler<ModalPushingEventArgs> ModalPushing;
        public event EventHandler<ModalPushedEventArgs> ModalPushed;
        public event EventHandler<ModalPoppingEventArgs> ModalPopping;
        public event EventHandler<ModalPoppedEventArgs> ModalPopped;

        public ResourceDictionary Resources
        {
            get => _resources ?? (_resources = new ResourceDictionary());
            set
            {
                _resources = value;
                OnPropertyChanged();
            }
        }

        internal ResourceDictionary ResourcesOrNull => _resources;

        internal IReadOnlyList<Page> ModalPages => _modalPages;

        // Replacing the main page also drops every modal page, as a new platform root does.
        public Page MainPage
        {
            get => _mainPage;
            // A null main page is accepted here and simply leaves the application without a
            // logical child page. Xamarin.Forms throws ArgumentNullException for null.
            set
            {
                if (_mainPage == value)
                {
                    return;
                }
                OnPropertyChanging();
                foreach (var modal in _modalPages)
                {
                    modal.Parent = null;
                }
                _modalPages.Clear();
                RemoveLogicalChild(_mainPage);
                _mainPage = value;
                AddLogicalChild(value);
                OnPropertyChanged();
            }
        }

        public void SendStart() => OnStart();

        public void SendSleep() => OnSleep();

        public void SendResume() => OnResume();

        public IPlatformElementConfiguration<T, Application> On<T>() where T : IConfigPlatform => _platformConfigurations.On<T>();

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        internal void PushModal(Page page)
        {
            ModalPushing?.Invoke(this, new ModalPushingEventArgs(page));
            _modalPages.Add(page);
            page.Parent = this;
            ModalPushed?.Invoke(this, new ModalPushedEventArgs(page));
        }

        internal Page PopModal()
        {
            if (_modalPages.Count == 0)
            {
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            }
            var page = _modalPages[_modalPages.Count - 1];
            var args = new ModalPoppingEventArgs(page);
            ModalPopping?.Invoke(this, args);
            if (args.Cancel)
            {
                return null;
            }
            _modalPages.Remove(page);
            page.Parent = null;
            ModalPopped?.Invoke(this, new ModalPoppedEventArgs(page));
            return page;
        }
    }
}
