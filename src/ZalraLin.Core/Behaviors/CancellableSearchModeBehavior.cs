/*
 * Ties a SearchBar's focus to a bindable IsSearchMode flag. OnAttachedTo hooks the focus,
 * binding-context and cancel-button events, and OnDetachingFrom unhooks those same handlers. The
 * behavior copies the bar's BindingContext so that bindings on IsSearchMode resolve against the
 * page's view model. Each change to IsSearchMode, whether from the handlers or from the view
 * model, updates the cancel button and unfocuses the bar when search mode ends.
 */
using System;
using Xamarin.Forms;

namespace ZalraLin.Core.Behaviors
{
    // Focusing the search bar enters search mode; the cancel button (or the view model) leaves it.
    public class CancellableSearchModeBehavior : Behavior<SearchBar>
    {
        /// <summary>
        /// TwoWay by default, so values set by the focus and cancel handlers flow back to the bound
        /// view-model property.
        /// </summary>
        public static readonly BindableProperty IsSearchModeProperty = BindableProperty.Create(nameof(IsSearchMode), typeof(bool), typeof(CancellableSearchModeBehavior),
            false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CancellableSearchModeBehavior)b).OnIsSearchModeChanged((bool)n));

        public static readonly BindableProperty UseCancelButtonProperty = BindableProperty.Create(nameof(UseCancelButton), typeof(bool), typeof(CancellableSearchModeBehavior), false);

        private SearchBar _searchBar;

        public bool IsSearchMode
        {
            get => (bool)GetValue(IsSearchModeProperty);
            set => SetValue(IsSearchModeProperty, value);
        }

        public bool UseCancelButton
        {
            get => (bool)GetValue(UseCancelButtonProperty);
            set => SetValue(UseCancelButtonProperty, value);
        }

        /// <summary>
        /// A plain, non-bindable property that must be set before attaching, because Clicked is
        /// hooked only in OnAttachedTo.
        /// </summary>
        public Button CancelButton { get; set; }

        protected override void OnAttachedTo(SearchBar searchBar)
        {
            base.OnAttachedTo(searchBar);
            _searchBar = searchBar;
            // Behaviors do not inherit their element's binding context. Hence this copy, and the
            // handler below that keeps it current when the bar's context changes.
            BindingContext = searchBar.BindingContext;
            searchBar.BindingContextChanged += OnSearchBarBindingContextChanged;
            searchBar.Focused += OnSearchBarFocused;
            if (CancelButton != null)
            {
                CancelButton.Clicked += OnCancelClicked;
            }
        }

        protected override void OnDetachingFrom(SearchBar searchBar)
        {
            searchBar.BindingContextChanged -= OnSearchBarBindingContextChanged;
            searchBar.Focused -= OnSearchBarFocused;
            if (CancelButton != null)
            {
                CancelButton.Clicked -= OnCancelClicked;
            }
            _searchBar = null;
            base.OnDetachingFrom(searchBar);
        }

        private void OnSearchBarBindingContextChanged(object sender, EventArgs e) => BindingContext = _searchBar.BindingContext;

        private void OnSearchBarFocused(object sender, FocusEventArgs e) => IsSearchMode = true;

        private void OnCancelClicked(object sender, EventArgs e)
        {
            // Clears the query before leaving search mode.
            _searchBar.Text = null;
            IsSearchMode = false;
        }

        private void OnIsSearchModeChanged(bool isSearchMode)
        {
            // When UseCancelButton is false, the button's visibility is left to the page.
            if (UseCancelButton && CancelButton != null)
            {
                CancelButton.IsVisible = isSearchMode;
            }

            if (!isSearchMode)
            {
                // _searchBar is null after detaching, so a view-model change at that point only
                // touches the button.
                _searchBar?.Unfocus();
            }
        }
    }
}
