/*
 * Base content page bound to a view model. It forwards each appearance and disappearance to the
 * AmpViewModel in BindingContext, passing whether this is the page's first appearance, and on that
 * first appearance it also runs ViewsReadyAsync. Each hook goes through Run, which awaits it and
 * logs failures so they never escape. CustomNavigationBar holds a navigation page and a flag that
 * other code can set for each page.
 */
using System;
using System.Threading.Tasks;
using Amp.Forms.ViewModels;
using Amp.Logging;
using Xamarin.Forms;

namespace Amp.Forms.Pages
{
    public interface IAmpContentPage
    {
        CustomNavigationBar CustomNavigationBar { get; }
    }

    public class AmpContentPage<TViewModel> : ContentPage, IAmpContentPage
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger("AmpContentPage");
        /// <summary>
        /// Kept per page instance, so firstTime is true on the first appearance of each page.
        /// </summary>
        private bool _hasAppeared;

        public CustomNavigationBar CustomNavigationBar { get; } = new CustomNavigationBar();

        /// <summary>
        /// Gives default when BindingContext is not a TViewModel, for example inside the
        /// constructor before NavigationHelper binds it.
        /// </summary>
        protected TViewModel ViewModel => BindingContext is TViewModel viewModel ? viewModel : default;

        protected virtual Task ViewsReadyAsync() => Task.CompletedTask;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var firstTime = !_hasAppeared;
            _hasAppeared = true;
            Run(() => (BindingContext as AmpViewModel)?.OnAppearing(firstTime));
            if (firstTime)
            {
                Run(ViewsReadyAsync);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Run(() => (BindingContext as AmpViewModel)?.OnDisappearing());
        }

        /// <summary>
        /// async void keeps the lifecycle overrides synchronous. A hook that returns null, because
        /// no AmpViewModel is bound, is skipped.
        /// </summary>
        private async void Run(Func<Task> action)
        {
            try
            {
                var task = action();
                if (task != null)
                {
                    await task;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{GetType().Name} lifecycle failed");
            }
        }
    }

    public class CustomNavigationBar
    {
        public NavigationPage NavigationPage { get; private set; }

        public bool IsCustom { get; private set; }

        public void SetCustomNavigationBar(NavigationPage navigationPage, bool isCustom)
        {
            NavigationPage = navigationPage;
            IsCustom = isCustom;
        }
    }
}
