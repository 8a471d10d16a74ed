/*
 * Drives the home screen's camping search: it loads filter categories, fetches pages of campings
 * from the client and keeps autocomplete suggestions in step with what the user types. Most user
 * actions end in RefreshCampings. That method builds one request from SelectedFilters, the
 * GoZalraLin and nearby flags, the current position and SearchRequest, then either replaces the
 * list (page 0) or appends to it. Typed text goes through SearchQuery into a throttled reactive
 * stream that calls AutoCompleteSearch. That stream is subscribed in OnAppearing and disposed in
 * OnDisappearing. FiltersCount has no backing field, so every setter that changes its inputs
 * raises its change notification by hand.
 */
using ZalraLin.Client.Extensions;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.Helpers;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Core.Messages;
using ZalraLin.Client.Models.Requests;
using ZalraLin.Core.Services;
using ZalraLin.Localization;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Amp.Forms.Commands;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using Acr.UserDialogs;
using Amp.Http;
using System.Collections.ObjectModel;
using Amp.Forms.Navigation;

namespace ZalraLin.Core.ViewModels
{
    public class HomeViewModel: BaseViewModel<bool>
    {
        private readonly IVersionService _versionService;
        private readonly IBannerService _bannerService;
        private readonly IPlatformHelperService _platformHelperService;


        /// <summary>
        /// Copied from the server's HasMoreResults after each successful fetch. LoadMoreCommand
        /// only requests another page while it is true.
        /// </summary>
        private bool _hasMoreResultsToLoad;
        /// <summary>
        /// Set from the navigation parameter in OnPrepare. When true, the first load runs without
        /// the progress indicator.
        /// </summary>
        private bool _hideProgress;
        /// <summary>
        /// Assigning a new Disposable disposes the previous one, so repeated OnAppearing calls
        /// replace the autocomplete subscription instead of stacking several of them.
        /// OnDisappearing assigns null to end it.
        /// </summary>
        private readonly SerialDisposable _searchSubscription = new SerialDisposable();
        /// <summary>
        /// Fed only by the SearchQuery setter. Its values reach AutoCompleteSearch through the
        /// pipeline built in OnAppearing.
        /// </summary>
        private readonly ISubject<string> _querySubject = new Subject<string>();

        private Category _electricity;
        private Category _activities;
        private Ratings _ratings;
        private Category _readyToCamp;
        private MoreFilters _moreFilters;
        private bool _showFilters;
        private int _pageSize;
        private string _searchQuery;
        private bool _isSearchMode;
        private bool _hasSearchResults;
        private bool _isRefreshing;
        private bool _searchWithGoZalraLinOn;
        private bool _searchNearby;
        private SearchRequestInfo _searchRequest;
        private string _bannerUrl;
        /// <summary>
        /// Starts as the loading text. Each RefreshCampings resets it to loading and switches it to
        /// the empty-state text only after a successful fetch.
        /// </summary>
        private string _emptyOrLoadingTitle = Master.search_loading_state;
        private AsyncCommand _openFilters;
        private AsyncCommand _navigateToFilterDetails;
        private AsyncCommand _clearFilters;
        private AsyncCommand _clearSearchRequest;
        private AsyncCommand _toggleGoZalraLinFilter;
        private AsyncCommand<AutoCompleteSearch> _searchWithFieldInfoCommand;
        private AsyncCommand _pullToRefreshCommand;
        private AsyncCommand _loadMoreCommand;
        private AsyncCommand _searchNearByCommand;
        private AsyncCommand _searchNearWithFiltersCommand;
        private AsyncCommand _searchCommand;

        /// <summary>
        /// Key is the criterion's SearchRequestField, and one key may hold several entries.
        /// RefreshCampings sends each entry as a key / Criteria.Value pair.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>> _selectedFilters = new ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>>();
        private ObservableCollection<CampingItemViewModel> _campings = new ObservableCollection<CampingItemViewModel>();
        private ObservableCollection<Grouping<string, AutoCompleteSearch>> _autoCompleteSearchResults = new ObservableCollection<Grouping<string, AutoCompleteSearch>>();
        /// <summary>
        /// Used only on iOS, where the first LoadMoreCommand call is swallowed and this flag is
        /// cleared.
        /// </summary>
        private bool _firstTime = true;
        /// <summary>
        /// Page 0 comes from a full refresh, so paging continues at 1. Every page-0 load resets
        /// this value to 1.
        /// </summary>
        private int _nextPage = 1;

        public HomeViewModel(IVersionService versionService, IBannerService bannerService, IPlatformHelperService platformHelperService)
        {
            _versionService = versionService;
            _bannerService = bannerService;
            _platformHelperService = platformHelperService;
        }

        public override void OnPrepare(bool parameter)
        {
            _hideProgress = parameter;
        }

        public override async Task OnAppearing(bool firstTime)
        {
            await base.OnAppearing(firstTime);
            // Throttle emits a query only after 500 ms without a newer one, so typing "cam"
            // quickly produces one lookup for "cam". ObserveOn uses the synchronization context
            // current when OnAppearing runs, so the result collections are updated on that
            // context. SelectMany does not wait for earlier lookups, so responses can overlap;
            // AutoCompleteSearch drops the ones that no longer match the query.
            _searchSubscription.Disposable = _querySubject.Throttle(TimeSpan.FromMilliseconds(500))
                 .ObserveOn(SynchronizationContext.Current)
                 .SelectMany(async query =>
                 {
                     await AutoCompleteSearch(query).WithBusy(this);
                     return Unit.Default;
                 })
                 .LogException(Logger)
                 .Subscribe();
            // Failures during first-time setup are logged and swallowed, so the screen still
            // appears. The subscription above is set up before this block on every appearance.
            try
            {
                if (firstTime)
                {
                    // The tutorial is shown before the filters and campings load. If it was shown,
                    // the first refresh skips the progress indicator because the tutorial is
                    // already on top.
                    var isShowingTutorial = await ShowTutorial();
                    await SetFilters();
                    if (_hideProgress || isShowingTutorial)
                    {
                        // showError is false on this first load, so a failed fetch leaves the list
                        // empty without showing a dialog.
                        await RefreshCampings(false).Safe();
                    }
                    else
                    {
                        await RefreshCampings(false).Safe().WithProgress();
                    }
                    await UpdateEmailAddressIfNeeded();

                    // Checked only after the list has loaded, so the update prompt does not block
                    // the first results.
                    if (await _versionService.ShouldShowUpdate())
                    {
                        if (await UserDialogs.Instance.ConfirmAsync(Master.home_version_update, null, Master.home_version_open_store, Master.home_version_ignore))
                        {
                            _platformHelperService.OpenInAppStore();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error while preparing Home on first appearance");
            }
        }

        public Category Electricity
        {
            get => _electricity;
            set => SetProperty(ref _electricity, value);
        }

        public Category Activities
        {
            get => _activities;
            set => SetProperty(ref _activities, value);
        }

        public Ratings Ratings
        {
            get => _ratings;
            set => SetProperty(ref _ratings, value);
        }

        public Category ReadyToCamp
        {
            get => _readyToCamp;
            set => SetProperty(ref _readyToCamp, value);
        }

        public MoreFilters MoreFilters
        {
            get => _moreFilters;
            set => SetProperty(ref _moreFilters, value);
        }

        public bool ShowFilters
        {
            get => _showFilters;
            set => SetProperty(ref _showFilters, value);
        }

        /// <summary>
        /// Computed on every read by GetFiltersCount, so it only updates in the UI when a change
        /// notification is raised.
        /// </summary>
        public int FiltersCount => GetFiltersCount();

        /// <summary>
        /// Notified explicitly at the end of RefreshCampings, since the list can change by
        /// appending without replacing the collection.
        /// </summary>
        public bool HasCampings => Campings.Safe().Any();

        public string EmptyOrLoadingTitle
        {
            get => _emptyOrLoadingTitle;
            set => SetProperty(ref _emptyOrLoadingTitle, value);
        }

        public ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>> SelectedFilters
        {
            get => _selectedFilters;
            set => SetProperty(ref _selectedFilters, value);
        }

        public ObservableCollection<CampingItemViewModel> Campings
        {
            get => _campings;
            set => SetProperty(ref _campings, value);
        }

        public ObservableCollection<Grouping<string, AutoCompleteSearch>> AutoCompleteSearchResults
        {
            get => _autoCompleteSearchResults;
            set => SetProperty(ref _autoCompleteSearchResults, value);
        }

        public int PageSize
        {
            get => _pageSize;
            set => SetProperty(ref _pageSize, value);
        }

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                // The query stream is pushed only when SetProperty reports a change, so setting
                // the same text again starts no new lookup.
                if (SetProperty(ref _searchQuery, value))
                {
                    _querySubject.OnNext(_searchQuery);
                }
            }
        }

        public bool IsSearchMode
        {
            get => _isSearchMode;
            set
            {
                if (SetProperty(ref _isSearchMode, value))
                {
                    // Entering search mode drops old suggestions. Both entering and leaving are
                    // broadcast through MessagingCenter with the new state.
                    if (_isSearchMode)
                    {
                        AutoCompleteSearchResults.Clear();
                    }
                    MessagingCenter.Send(this, nameof(SearchModeChangedMessage), new SearchModeChangedMessage(_isSearchMode));
                }
            }
        }

        public bool HasSearchResults
        {
            get => _hasSearchResults;
            set => SetProperty(ref _hasSearchResults, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool SearchWithGoZalraLinOn
        {
            get => _searchWithGoZalraLinOn;
            set
            {
                // Every assignment, including false from ClearFilters, starts
                // ToggleGoZalraLinFilter. The setter does not await it, so that refresh runs on
                // its own.
                SetProperty(ref _searchWithGoZalraLinOn, value);
                RaisePropertyChanged(() => FiltersCount);
                ToggleGoZalraLinFilter.ExecuteAsync();
            }
        }

        public bool SearchNearby
        {
            get => _searchNearby;
            set
            {
                // Unlike SearchWithGoZalraLinOn, this setter does not refresh. Callers such as
                // SearchNearByCommand start the refresh themselves.
                SetProperty(ref _searchNearby, value);                
                RaisePropertyChanged(() => FiltersCount);
            }
        }

        public SearchRequestInfo SearchRequest
        {
            get => _searchRequest;
            set
            {
                SetProperty(ref _searchRequest, value);
                RaisePropertyChanged(() => FiltersCount);
            }
        }

        public string BannerUrl
        {
            get => _bannerUrl;
            set => SetProperty(ref _bannerUrl, value);
        }

        /// <summary>
        /// The panel toggles only after SetFilters has filled all five categories. If the criteria
        /// request failed, the command does nothing.
        /// </summary>
        public AsyncCommand OpenFilters => _openFilters ?? (_openFilters = new AsyncCommand(() =>
        {
            if (Electricity == null || Activities == null || Ratings == null || ReadyToCamp == null || MoreFilters == null){
                return;
            }
            ShowFilters = !ShowFilters;
        }));

        /// <summary>
        /// A modal returns the chosen criteria for one filter type. On success, all entries under
        /// that type's field are replaced by the returned list. For example, two entries under key
        /// K followed by a result of [C] leave exactly one entry (K, C).
        /// </summary>
        public AsyncCommand NavigateToFilterDetails => _navigateToFilterDetails ?? (_navigateToFilterDetails = new AsyncCommand<object>(async (filter) =>
        {
            if (filter is Category categoryFilter)
            {
                var result = await NavigationHelper.PushModalAsync<FilterDetailsViewModel, (object category, ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>> selectedFilters), List<CriteriaItemViewModel>>(
                    (categoryFilter, SelectedFilters));
                if (result.Succeeded)
                {
                    // ToList takes a snapshot first, so entries can be removed from the collection
                    // without changing the sequence being enumerated.
                    foreach (var currentSelectedFilter in SelectedFilters.Where(selectedFilters => selectedFilters.Key == categoryFilter.SearchRequestField).ToList()) {
                        SelectedFilters.Remove(currentSelectedFilter);
                    }

                    foreach (var newSelectedFilter in result.Result)
                    {
                        SelectedFilters.Add(new KeyValuePair<string, CriteriaItemViewModel>(categoryFilter.SearchRequestField, newSelectedFilter));
                    }

                    // The collection is edited in place, so listeners bound to the property itself
                    // are notified explicitly, along with the derived count.
                    RaisePropertyChanged(() => SelectedFilters);
                    RaisePropertyChanged(() => FiltersCount);

                    await RefreshCampings(true).Safe().WithProgress();
                }
            }

            // Same replace-then-refresh steps as the Category branch, keyed by the ratings'
            // SearchRequestField.
            if (filter is Ratings ratingsFilter)
            {
                var result = await NavigationHelper.PushModalAsync<FilterDetailsViewModel, (object ratings, ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>> selectedFilters), List<CriteriaItemViewModel>>(
                    (ratingsFilter, SelectedFilters));
                if (result.Succeeded)
                {
                    foreach (var currentSelectedFilter in SelectedFilters.Where(selectedFilters => selectedFilters.Key == ratingsFilter.SearchRequestField).ToList())
                    {
                        SelectedFilters.Remove(currentSelectedFilter);
                    }

                    foreach (var newSelectedFilter in result.Result)
                    {
                        SelectedFilters.Add(new KeyValuePair<string, CriteriaItemViewModel>(ratingsFilter.SearchRequestField, newSelectedFilter));
                    }

                    RaisePropertyChanged(() => SelectedFilters);
                    RaisePropertyChanged(() => FiltersCount);

                    await RefreshCampings(true).Safe().WithProgress();
                }
            }

            if (filter is MoreFilters moreFilters)
            {
                var result = await NavigationHelper.PushModalAsync<MoreFiltersViewModel, (MoreFilters moreFilters, ObservableCollection<KeyValuePair<string, CriteriaItemViewModel>> selectedFilters), List<CriteriaItemViewModel>>(
                    (moreFilters, SelectedFilters));
                if (result.Succeeded)
                {
                    // MoreFilters covers several fields. Grouping by SearchRequestField only
                    // yields each distinct field once, and every entry under those fields is
                    // removed before the returned items are added.
                    foreach (var category in moreFilters.Categories.GroupBy(p => p.SearchRequestField))
                    {
                        foreach (var filterToRemove in SelectedFilters.Where(selectedFilters => selectedFilters.Key == category.Key).ToList())
                        {
                            SelectedFilters.Remove(filterToRemove);
                        }
                    }

                    foreach (var newSelectedFilter in result.Result)
                    {
                        // Each returned item is keyed by its own SearchRequestField, since a
                        // single MoreFilters result can mix fields.
                        SelectedFilters.Add(new KeyValuePair<string, CriteriaItemViewModel>(newSelectedFilter.SearchRequestField, newSelectedFilter));
                    }

                    RaisePropertyChanged(() => SelectedFilters);
                    RaisePropertyChanged(() => FiltersCount);

                    await RefreshCampings(true).Safe().WithProgress();
                }
            }

        }));

        /// <summary>
        /// Resets every input counted by GetFiltersCount. The refresh here runs in addition to the
        /// one started by the SearchWithGoZalraLinOn setter.
        /// </summary>
        public AsyncCommand ClearFilters => _clearFilters ?? (_clearFilters = new AsyncCommand(async () =>
        {
            SearchWithGoZalraLinOn = false;
            SearchNearby = false;
            SearchRequest = null;
            SelectedFilters.Clear();
            RaisePropertyChanged(() => SelectedFilters);
            RaisePropertyChanged(() => FiltersCount);
            await RefreshCampings(true).WithProgress();
        }));

        public AsyncCommand ClearSearchRequest => _clearSearchRequest ?? (_clearSearchRequest = new AsyncCommand(async () =>
        {
            SearchRequest = null;
            RaisePropertyChanged(() => FiltersCount);
            await RefreshCampings(true).WithProgress();
        }));

        public AsyncCommand ToggleGoZalraLinFilter => _toggleGoZalraLinFilter ?? (_toggleGoZalraLinFilter = new AsyncCommand(async () =>
        {
            await RefreshCampings(true).WithProgress();
        }));

        /// <summary>
        /// Turns the chosen suggestion into the active SearchRequest. Clearing SearchQuery pushes
        /// null into the query stream, which later empties the suggestions. Leaving search mode
        /// sends the mode-changed message.
        /// </summary>
        public AsyncCommand<AutoCompleteSearch> SearchWithFieldInfoCommand => _searchWithFieldInfoCommand ?? (_searchWithFieldInfoCommand = new AsyncCommand<AutoCompleteSearch>(async (autoComplete) =>
        {
            SearchRequest = new SearchRequestInfo
            {
                Query = autoComplete.Label,
                FieldType = autoComplete.Parameters?.Field
            };
            SearchQuery = null;
            IsSearchMode = false;
            await RefreshCampings(true).WithProgress();
        }));

        /// <summary>
        /// No progress overlay is used, since the pull-to-refresh spinner is bound to IsRefreshing,
        /// which is cleared once the reload finishes.
        /// </summary>
        public AsyncCommand PullToRefreshCommand => _pullToRefreshCommand ?? (_pullToRefreshCommand = new AsyncCommand(async () =>
        {
            await RefreshCampings(true);
            IsRefreshing = false;
        }));

        public AsyncCommand LoadMoreCommand => _loadMoreCommand ?? (_loadMoreCommand = new AsyncCommand(async () =>
        {
            if (Device.RuntimePlatform == Device.iOS && _firstTime) {
                _firstTime = false;
                return;
            }
            if (_hasMoreResultsToLoad)
            {
                // The post-increment passes the current page and then advances. With _nextPage at
                // 1, page 1 is requested and the next call asks for page 2.
                await RefreshCampings(false, _nextPage++).Safe().WithProgress();
            }
        }));

        public AsyncCommand SearchNearByCommand => _searchNearByCommand ?? (_searchNearByCommand = new AsyncCommand(async () =>
        {
            SearchNearby = !SearchNearby;
            await RefreshCampings(true).WithProgress();
        }));


        /// <summary>
        /// The current list is handed to the map only while at least one filter is active;
        /// otherwise the map receives null.
        /// </summary>
        public AsyncCommand SearchNearWithFiltersCommand => _searchNearWithFiltersCommand ?? (_searchNearWithFiltersCommand = new AsyncCommand(() =>
        {
            return NavigationHelper.PushAsync<MapSearchViewModel, IList<CampingItemViewModel>>(GetFiltersCount() > 0 ? Campings : null);
        }));

        /// <summary>
        /// Used when the user submits the text directly: the first item of the first suggestion
        /// group becomes the search, exactly as if it had been tapped. With no suggestions, nothing
        /// happens.
        /// </summary>
        public AsyncCommand SearchCommand => _searchCommand ?? (_searchCommand = new AsyncCommand(async () =>
        {
            var firstGroupItem = AutoCompleteSearchResults.FirstOrDefault()?.FirstOrDefault();
            if (firstGroupItem == null)
            {
                return;
            }

            SearchRequest = new SearchRequestInfo
            {
                Query = firstGroupItem.Label,
                FieldType = firstGroupItem.Parameters?.Field
            };
            SearchQuery = null;
            IsSearchMode = false;
            await RefreshCampings(true).WithProgress();
        }));


        /// <summary>
        /// On failure, the five category properties stay as they were (null on first load), which
        /// keeps OpenFilters inert. On the first successful run, the cached flag makes the panel
        /// open once; IsSuccessful is already known true here.
        /// </summary>
        private async Task SetFilters()
        {
            var filterServerResult = await Client.GetSearchCriterias();
            if (!filterServerResult.IsSuccessful)
            {
                return;
            }

            if (!await CacheService.Get("FiltersShown", false))
            {
                await CacheService.Set("FiltersShown", true);
                ShowFilters = filterServerResult.IsSuccessful;
            }

            Electricity = filterServerResult.Payload.Electricity;
            Activities = filterServerResult.Payload.Activities;
            Ratings = filterServerResult.Payload.Ratings;
            ReadyToCamp = filterServerResult.Payload.ReadyToCamp;
            MoreFilters = filterServerResult.Payload.MoreFilters;
        }

        /// <summary>
        /// The flag is stored before the modal is pushed, so the tutorial is offered at most once
        /// per cache. Returns true only when it was shown.
        /// </summary>
        private async Task<bool> ShowTutorial()
        {
            if (!await CacheService.Get("TutorialShown", false))
            {
                await CacheService.Set("TutorialShown", true);
                await NavigationHelper.PushModalAsync<TutorialViewModel, bool>(false);                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Guests are skipped. The profile is fetched only when the cached email is missing or
        /// fails validation; a failed fetch leaves the cache unchanged for the next attempt.
        /// </summary>
        private async Task UpdateEmailAddressIfNeeded() {
            if (!GuestModeService.IsGuestMode)
            {
                string userEmail = await CacheService.Get("UserEmail", (string)null);
                if (String.IsNullOrEmpty(userEmail) || !ValidationHelper.IsValidEmail(userEmail))
                {
                    ServerResult<Profile> result = await Client.GetCurrentProfile();

                    if (result.IsSuccessful)
                    {
                        await CacheService.Set("UserEmail", result.Payload.EmailAddress);
                    }
                }
            }
        }

        /// <summary>
        /// The order matters: the user mode is computed before the banner request that uses
        /// CouponMode, and the position is read before the nearby check and the request. pageIndex
        /// 0 means a fresh list, and higher values append.
        /// </summary>
        private async Task RefreshCampings(bool showError, int pageIndex = 0)
        {
            await CalculateUserMode(GuestModeService.IsGuestMode);
            BannerUrl = await _bannerService.GetBanner(CouponMode);
            EmptyOrLoadingTitle = Master.search_loading_state;
            Position = await GetCurrentLocation();
            // A nearby search without a position is turned off and the alert is not awaited, so
            // the request continues as a normal search.
            if (SearchNearby && Position == null)
            {
                SearchNearby = false;
                UserDialogs.Instance.AlertAsync(Master.search_no_geoloc).FireAndForget();
            }
            var serverResult = await Client.GetCampings(pageIndex, false, SelectedFilters.Select(selectedFilter => new KeyValuePair<string, string>(selectedFilter.Key, selectedFilter.Value.Criteria.Value)).ToList(), SearchWithGoZalraLinOn, SearchNearby, Position?.Latitude, Position?.Longitude, SearchRequest);
            // When there is no connection, this returns early and the title stays on the loading
            // text. The list and paging state are left as they were.
            if (await serverResult.CheckIsNotConnectedAndDisplayError(showError))
            {
                return;
            }
            if (!serverResult.IsSuccessful)
            {
                if (showError)
                {
                    UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title).FireAndForget();
                }
                return;
            }

            // The first page's size becomes PageSize. For example, 20 campings on page 0 set
            // PageSize to 20 and _nextPage back to 1.
            if (pageIndex == 0)
            {
                PageSize = serverResult.Payload.Campings.Count;
                _nextPage = 1;
            }
            _hasMoreResultsToLoad = serverResult.Payload.HasMoreResults;
            // Select is lazy; the sequence is enumerated exactly once, either by the collection
            // constructor or by the append loop.
            var campings = serverResult.Payload.Campings.Select(camping =>
            {
                return new CampingItemViewModel(camping, Position);
            });
            // Page 0 swaps in a new collection instance, which raises the Campings change. Later
            // pages are appended to the existing instance.
            if (pageIndex == 0)
            {
                Campings = new ObservableCollection<CampingItemViewModel>(campings);
            }
            else
            {
                foreach (var item in campings)
                {
                    Campings.Add(item);
                }

            }
            RaisePropertyChanged(() => HasCampings);
            EmptyOrLoadingTitle = Master.home_empty_state;
        }

        public override Task OnDisappearing()
        {
            // Disposes the autocomplete subscription so that queries stop being processed while
            // the page is hidden.
            _searchSubscription.Disposable = null;
            return base.OnDisappearing();
        }

        private async Task AutoCompleteSearch(string query)
        {
            // Queries shorter than two characters clear the suggestions without a request. "a"
            // clears them, while "ab" is sent to the server.
            if (query == null || query.Length < 2)
            {
                AutoCompleteSearchResults.Clear();
                HasSearchResults = false;
                return;
            }
            var serverResult = await Client.GetAutoCompleteSearch(query);
            // The query is compared with the current text after the await. If the user typed
            // "camp" while the "cam" lookup ran, the "cam" results are dropped.
            if (query != _searchQuery)
            {
                return;
            }

            // showError is false, so a missing connection during autocomplete leaves the current
            // suggestions as they are.
            if (await serverResult.CheckIsNotConnectedAndDisplayError(false))
            {
                return;
            }
            if (!serverResult.IsSuccessful)
            {
                return;
            }

            // GroupBy keeps the groups in the order each Category first appears in the payload,
            // and ToArray materializes them before the collection is cleared.
            var results = serverResult.Payload.Safe().GroupBy(result => result.Category).Select(group => new Grouping<string, AutoCompleteSearch>(group)).ToArray();

            AutoCompleteSearchResults.Clear();
            foreach (var item in results)
            {
                AutoCompleteSearchResults.Add(item);
            }
            HasSearchResults = results.Any();
        }

        /// <summary>
        /// Each selected criterion counts once, and each active flag or search request adds one.
        /// For example, two selected filters with GoZalraLin on and a search request give 4.
        /// </summary>
        private int GetFiltersCount()
        {
            int filtersCount = SelectedFilters.Count;
            if (SearchWithGoZalraLinOn)
            {
                filtersCount++;
            }
            if (SearchNearby)
            {
                filtersCount++;
            }
            if (SearchRequest != null) {
                filtersCount++;
            }
            return filtersCount;
        }
    }
}
