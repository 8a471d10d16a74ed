/*
 * Builds the home screen in code: a search row, a filter header and two stacked lists, all bound
 * by property-path strings to the page's view model. IsSearchMode switches between the campings
 * list (filter header, banner, empty message) and the grouped auto-complete list. The constructor
 * builds the controls first, then wires the banner, bindings and toolbar. The banner's
 * finished-animation handler is attached later, once views are ready.
 */
using System;
using System.Threading.Tasks;
using ZalraLin.Core.Behaviors;
using ZalraLin.Core.Controls;
using ZalraLin.Core.ViewModels;
using ZalraLin.Localization;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace ZalraLin.Core.Pages
{
    public partial class HomePage : BaseContentPage<HomeViewModel>
    {
        private SearchBar searchBar;
        private Button CancelSearchButton;
        private CachedImage bannerImage;

        public HomePage()
        {
            InitializeComponent();
            // Resize makes Android shrink the window when the soft keyboard opens, so the lists
            // are not hidden behind it.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application
                .UseWindowSoftInputModeAdjust(Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(),
                    Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            if (Device.RuntimePlatform == Device.Android)
                searchBar.HeightRequest = 40;

            // This must follow InitializeComponent, which is where bannerImage is created.
            bannerImage.Success += BannerImage_Success;

            Title = Translate("home_title");

            IconImageSource = ImageSource.FromFile("home");

            ControlTemplate = (ControlTemplate)Application.Current.Resources["DefaultPageTemplate"];

            this.SetBinding(IsBusyProperty, nameof(ViewModel.IsBusy));

            var profileItem = new ToolbarItem();

            profileItem.SetBinding(MenuItem.CommandProperty, nameof(ViewModel.NavigateToProfileOrLogin));
            profileItem.IconImageSource = ImageSource.FromFile("profile_filled");

            ToolbarItems.Add(profileItem);
        }

        private void InitializeComponent()
        {
            searchBar = new SearchBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 100,
                Placeholder = Translate("search_placeholder")
            };
            searchBar.SetBinding(SearchBar.TextProperty, new Binding("SearchQuery", BindingMode.TwoWay));
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand");

            CancelSearchButton = new Button
            {
                Margin = new Thickness(0, 0, 10, 0),
                Text = Translate("cancel"),
                Style = GetResource<Style>("LinkButton"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };

            var searchModeBehavior = new CancellableSearchModeBehavior();
            searchModeBehavior.SetBinding(CancellableSearchModeBehavior.IsSearchModeProperty, new Binding("IsSearchMode", BindingMode.TwoWay));
            searchModeBehavior.CancelButton = CancelSearchButton;
            searchModeBehavior.SetValue(CancellableSearchModeBehavior.UseCancelButtonProperty, true);
            searchBar.Behaviors.Add(searchModeBehavior);

            // Filters toggle with the count of selected filters
            var filtersGrid = new Grid
            {
                Padding = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            filtersGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchMode", converter: GetResource<IValueConverter>("BoolInverter")));
            filtersGrid.SetBinding(ViewAttachedBehavior.CommandProperty, "OpenFilters");

            var filtersImage = new Image
            {
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            filtersImage.SetBinding(Image.SourceProperty, new Binding("ShowFilters", converter: GetResource<IValueConverter>("ShowFiltersToImage")));
            filtersGrid.Children.Add(filtersImage);

            var filtersCountFrame = new Frame
            {
                Padding = new Thickness(0),
                HasShadow = false,
                CornerRadius = 11f,
                HeightRequest = 22,
                WidthRequest = 22,
                BackgroundColor = AppColors.Green,
                VerticalOptions = LayoutOptions.Center
            };
            filtersCountFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("FiltersCount", converter: GetResource<IValueConverter>("EmptyOrNullToInvisible")));
            filtersGrid.Children.Add(filtersCountFrame);

            var filtersCountLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Style = GetResource<Style>("WhiteMediumLabel")
            };
            filtersCountLabel.SetBinding(Label.TextProperty, "FiltersCount");
            filtersCountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FiltersCount", converter: GetResource<IValueConverter>("EmptyOrNullToInvisible")));
            filtersGrid.Children.Add(filtersCountLabel);

            // Nearby search with the current filters
            var mapLayout = new StackLayout
            {
                Padding = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            mapLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchMode", converter: GetResource<IValueConverter>("BoolInverter")));
            mapLayout.SetBinding(ViewAttachedBehavior.CommandProperty, "SearchNearWithFiltersCommand");
            mapLayout.Children.Add(new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("map"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            });

            var searchLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };
            searchLayout.Children.Add(searchBar);
            searchLayout.Children.Add(filtersGrid);
            searchLayout.Children.Add(mapLayout);
            searchLayout.Children.Add(CancelSearchButton);

            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = AppColors.LightGreySeparator,
                IsVisible = Device.RuntimePlatform == Device.iOS
            };

            // List header
            var firstFiltersRow = new StackLayout
            {
                Margin = new Thickness(0, 8, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 8
            };
            firstFiltersRow.SetBinding(VisualElement.IsVisibleProperty, "ShowFilters");
            firstFiltersRow.Children.Add(CreateFilterControl("Electricity", "electricity"));
            firstFiltersRow.Children.Add(CreateFilterControl("Activities", "activities"));
            firstFiltersRow.Children.Add(CreateFilterControl("Ratings", "rating"));

            var secondFiltersRow = new StackLayout
            {
                Margin = new Thickness(0, 8, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 8
            };
            secondFiltersRow.SetBinding(VisualElement.IsVisibleProperty, "ShowFilters");
            secondFiltersRow.Children.Add(CreateFilterControl("ReadyToCamp", "readyToCamp"));

            var moreFiltersControl = new FiltersControl
            {
                Text = Translate("home_more_filters")
            };
            moreFiltersControl.SetBinding(FiltersControl.CommandProperty, "NavigateToFilterDetails");
            moreFiltersControl.SetBinding(FiltersControl.CommandParameterProperty, "MoreFilters");
            moreFiltersControl.SetBinding(FiltersControl.IsSelectedProperty, new Binding("SelectedFilters", converter: GetResource<IValueConverter>("SelectedFiltersToBool"), converterParameter: "moreFilters"));
            secondFiltersRow.Children.Add(moreFiltersControl);

            var nearbyGrid = new Grid
            {
                Margin = new Thickness(0, 8),
                ColumnSpacing = 8
            };
            nearbyGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowFilters");
            nearbyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            nearbyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var nearbyControl = new FiltersControl
            {
                Text = Translate("search_nearby")
            };
            Grid.SetColumn(nearbyControl, 0);
            nearbyControl.SetBinding(FiltersControl.CommandProperty, "SearchNearByCommand");
            nearbyControl.SetBinding(FiltersControl.IsSelectedProperty, "SearchNearby");
            nearbyGrid.Children.Add(nearbyControl);

            var searchRequestLayout = new StackLayout();
            Grid.SetColumn(searchRequestLayout, 1);

            var searchRequestControl = new FiltersControl
            {
                HorizontalOptions = LayoutOptions.Start,
                ShowRightImage = true,
                LineBreakMode = LineBreakMode.MiddleTruncation
            };
            searchRequestControl.SetBinding(FiltersControl.TextProperty, "SearchRequest.Query");
            searchRequestControl.SetBinding(FiltersControl.CommandProperty, "ClearSearchRequest");
            searchRequestControl.SetBinding(FiltersControl.IsSelectedProperty, new Binding("SearchRequest.Query", converter: GetResource<IValueConverter>("NullToInvisible")));
            searchRequestControl.SetBinding(VisualElement.IsVisibleProperty, new Binding("SearchRequest", converter: GetResource<IValueConverter>("NullToInvisible")));
            searchRequestLayout.Children.Add(searchRequestControl);
            nearbyGrid.Children.Add(searchRequestLayout);

            var partnersLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 8),
                Orientation = StackOrientation.Horizontal,
                Spacing = 4
            };
            partnersLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowFilters");
            partnersLayout.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("pillLogo")
            });
            partnersLayout.Children.Add(new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = Translate("home_go_zalralin"),
                Style = GetResource<Style>("MediumLabel")
            });

            var partnersSwitch = new Switch
            {
                OnColor = AppColors.Green,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            partnersSwitch.SetBinding(Switch.IsToggledProperty, "SearchWithGoZalraLinOn");
            partnersLayout.Children.Add(partnersSwitch);

            var resultsLayout = new StackLayout
            {
                Margin = new Thickness(0, 8, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            resultsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("FiltersCount", converter: GetResource<IValueConverter>("EmptyOrNullToInvisible")));

            var resultsLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = GetResource<Style>("GreyHeadlineLabel")
            };
            resultsLabel.SetBinding(Label.TextProperty, new Binding("Campings", converter: GetResource<IValueConverter>("CampingsToString")));
            resultsLayout.Children.Add(resultsLabel);

            var clearFiltersButton = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0),
                Style = GetResource<Style>("LinkButton"),
                Text = Translate("home_filters_clear")
            };
            clearFiltersButton.SetBinding(Button.CommandProperty, "ClearFilters");
            resultsLayout.Children.Add(clearFiltersButton);

            bannerImage = new CachedImage
            {
                InvalidateLayoutAfterLoaded = true,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(1),
                DownsampleToViewSize = true
            };
            bannerImage.SetBinding(CachedImage.SourceProperty, "BannerUrl");
            bannerImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("BannerUrl", converter: GetResource<IValueConverter>("NullToInvisible")));

            var emptyLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 15),
                LineBreakMode = LineBreakMode.WordWrap,
                Style = GetResource<Style>("LargeLabel")
            };
            emptyLabel.SetBinding(Label.TextProperty, "EmptyOrLoadingTitle");
            emptyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasCampings", converter: GetResource<IValueConverter>("BoolInverter")));

            var headerLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(15, 0, 15, 8),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            headerLayout.Children.Add(firstFiltersRow);
            headerLayout.Children.Add(secondFiltersRow);
            headerLayout.Children.Add(nearbyGrid);
            headerLayout.Children.Add(partnersLayout);
            headerLayout.Children.Add(resultsLayout);
            headerLayout.Children.Add(bannerImage);
            headerLayout.Children.Add(emptyLabel);

            // Campings list
            var campingsListView = new InfiniteListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsPullToRefreshEnabled = true,
                ItemTemplate = GetResource<DataTemplate>("CampingCellTemplate"),
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                Header = headerLayout,
                Footer = new BoxView { HeightRequest = 8 }
            };
            campingsListView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchMode", converter: GetResource<IValueConverter>("BoolInverter")));
            campingsListView.SetBinding(InfiniteListView.LoadMoreCommandProperty, "LoadMoreCommand");
            campingsListView.SetBinding(InfiniteListView.PageSizeProperty, "PageSize");
            campingsListView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
            campingsListView.SetBinding(ListView.RefreshCommandProperty, "PullToRefreshCommand");
            campingsListView.SetBinding(ListViewBehavior.CommandProperty, "NavigateToCampingCommand");
            campingsListView.SetBinding(ListView.ItemsSourceProperty, "Campings");

            // Auto-complete results
            var autoCompleteListView = new ListView
            {
                IsGroupingEnabled = true,
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = AppColors.DefaultBackgroundColor,
                Header = new BoxView { HeightRequest = 15 },
                GroupHeaderTemplate = CreateGroupHeaderTemplate(),
                ItemTemplate = CreateItemTemplate()
            };
            autoCompleteListView.SetBinding(VisualElement.IsVisibleProperty, "IsSearchMode");
            autoCompleteListView.SetBinding(ListView.ItemsSourceProperty, "AutoCompleteSearchResults");
            autoCompleteListView.SetBinding(ListViewBehavior.CommandProperty, "SearchWithFieldInfoCommand");

            var listsGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            listsGrid.Children.Add(campingsListView);
            listsGrid.Children.Add(autoCompleteListView);

            var rootLayout = new StackLayout
            {
                Spacing = 0
            };
            rootLayout.Children.Add(searchLayout);
            rootLayout.Children.Add(separator);
            rootLayout.Children.Add(listsGrid);

            Content = rootLayout;
        }

        /// <summary>
        /// fieldPath is used both as the text path and as the command parameter, while filterKey is
        /// the converter parameter. For example, ("Ratings", "rating") shows Ratings.Name, sends
        /// "Ratings" to NavigateToFilterDetails, and is selected when SelectedFiltersToBool matches
        /// "rating".
        /// </summary>
        private static FiltersControl CreateFilterControl(string fieldPath, string filterKey)
        {
            var filterControl = new FiltersControl();
            filterControl.SetBinding(FiltersControl.TextProperty, fieldPath + ".Name");
            filterControl.SetBinding(FiltersControl.CommandProperty, "NavigateToFilterDetails");
            filterControl.SetBinding(FiltersControl.CommandParameterProperty, fieldPath);
            filterControl.SetBinding(FiltersControl.IsSelectedProperty, new Binding("SelectedFilters", converter: GetResource<IValueConverter>("SelectedFiltersToBool"), converterParameter: filterKey));
            return filterControl;
        }

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static T GetResource<T>(string key)
        {
            // A missing key or a resource of another type throws, so every key used above must
            // exist in the application resources.
            return (T)Application.Current.Resources[key];
        }

        protected override async Task ViewsReadyAsync()
        {
            await base.ViewsReadyAsync();
            // The banner handler is attached only after the base readiness work has completed.
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            bannerImage.FinishedAnimation += BannerImage_FinishedAnimation;
        }

        private void BannerImage_FinishedAnimation(object sender, FFImageLoading.Forms.CachedImageEvents.FinishedEventArgs e)
        {
            // HACK: Search bar is disappearing after banner loading
            if (ViewModel.SearchQuery == null)
            {
                // This only runs when the query is null; setting the translation to 0 restores the
                // bar's laid-out position.
                searchBar.TranslationY = 0;
            }
        }
    }
}
