/*
 * Drives page navigation from view models. Each push or root change resolves the view model from
 * AppContainer, passes it its parameter through OnPrepare, builds its page by reflection, shows
 * the page on the top-most modal or the main stack, and then awaits OnStart. Navigation calls are
 * marshalled to the UI thread through OnMainThread. Pages that leave navigation through a pop, a
 * modal pop, root replacement or the back button go to Destroy, and the Destroyed weak table keeps
 * each view model's OnDestroy to a single call. Result navigations give the view model a
 * TaskCompletionSource and return only when the view model completes it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Amp.Forms.Ioc;
using Amp.Forms.Pages;
using Amp.Forms.ViewModels;
using Amp.Logging;
using Xamarin.Forms;

namespace Amp.Forms.Navigation
{
    public static class NavigationHelper
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger("NavigationHelper");
        /// <summary>
        /// Records view models that are already destroyed, so OnDestroy runs once even when
        /// explicit pops, Popped and ModalPopped all report the same page. Weak keys still let
        /// those view models be collected.
        /// </summary>
        private static readonly ConditionalWeakTable<AmpViewModel, object> Destroyed = new ConditionalWeakTable<AmpViewModel, object>();
        /// <summary>
        /// Caches the page type found for each view model type, because FindPageType scans every
        /// loaded assembly.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Type> PageTypes = new ConcurrentDictionary<Type, Type>();
        private static Type _basePageType;
        /// <summary>
        /// The Application whose ModalPopped event has been subscribed, so each instance gets the
        /// handler only once.
        /// </summary>
        private static Application _listenedApplication;

        // The open generic page type (e.g. BaseContentPage<>) whose closed form over a view model is that view model's page.
        public static void SetBasePageType(Type basePageType)
        {
            _basePageType = basePageType;
            // The cached mappings depend on the base page type, so changing it discards them.
            PageTypes.Clear();
        }

        public static Task SetRootPage<TViewModel, TParameter>(TParameter parameter) where TViewModel : AmpViewModel, IAmpViewModel<TParameter>
        {
            return OnMainThread(async () =>
            {
                var viewModel = AppContainer.Resolve<TViewModel>();
                viewModel.OnPrepare(parameter);
                var page = CreatePage(viewModel);
                var application = Application.Current;
                var oldRoot = application.MainPage;
                // ToList takes a copy of the modal stack before MainPage is replaced.
                var oldModals = oldRoot?.Navigation.ModalStack.ToList();
                // The old root and its modals are destroyed only after the new root is in place,
                // so the new page is shown before the old view models tear down.
                application.MainPage = new AmpNavigationPage(page);
                Destroy(oldRoot);
                oldModals?.ForEach(Destroy);
                // Start logs an OnStart failure instead of throwing it to the caller.
                await Start(viewModel);
                return viewModel;
            });
        }

        public static Task<TViewModel> PushAsync<TViewModel>() where TViewModel : AmpViewModel
        {
            return Show<TViewModel>(null, false);
        }

        public static Task<TViewModel> PushAsync<TViewModel, TParameter>(TParameter parameter) where TViewModel : AmpViewModel, IAmpViewModel<TParameter>
        {
            return Show<TViewModel>(viewModel => viewModel.OnPrepare(parameter), false);
        }

        /// <summary>
        /// Completes only when the view model completes CloseTask, not when the page is shown.
        /// </summary>
        public static Task<NavigationResult<TResult>> PushAsync<TViewModel, TParameter, TResult>(TParameter parameter)
            where TViewModel : AmpViewModel, IAmpViewModel<TParameter, TResult>
        {
            return ShowForResult<TViewModel, TParameter, TResult>(parameter, false);
        }

        public static Task<TViewModel> PushModalAsync<TViewModel>() where TViewModel : AmpViewModel
        {
            return Show<TViewModel>(null, true);
        }

        public static Task<TViewModel> PushModalAsync<TViewModel, TParameter>(TParameter parameter) where TViewModel : AmpViewModel, IAmpViewModel<TParameter>
        {
            return Show<TViewModel>(viewModel => viewModel.OnPrepare(parameter), true);
        }

        public static Task<NavigationResult<TResult>> PushModalAsync<TViewModel, TParameter, TResult>(TParameter parameter)
            where TViewModel : AmpViewModel, IAmpViewModel<TParameter, TResult>
        {
            return ShowForResult<TViewModel, TParameter, TResult>(parameter, true);
        }

        // Pops the top page of the top-most modal, or of the main page when no modal is open.
        public static Task PopAsync()
        {
            return OnMainThread(async () =>
            {
                var top = TopPage();
                // The popped page goes to Destroy. AmpNavigationPage's Popped handler may destroy
                // it too, and the Destroyed table keeps OnDestroy to one call.
                Destroy(top is NavigationPage navigationPage ? await navigationPage.PopAsync() : await top.Navigation.PopAsync());
                // The true value exists only to fit OnMainThread's Task<T> signature.
                return true;
            });
        }

        // Closes the whole top-most modal.
        public static Task PopModalAsync()
        {
            return OnMainThread(async () =>
            {
                // The main page's navigation owns the modal stack. Destroy's weak table keeps
                // OnDestroy single even if the ModalPopped handler also reports this page.
                Destroy(await Application.Current.MainPage.Navigation.PopModalAsync());
                return true;
            });
        }

        // Calls OnDestroy, once, on the view model of the page and of every page it holds.
        internal static void Destroy(Page page)
        {
            // Containers are walked first, so the pages they hold are destroyed before the
            // container's own view model.
            switch (page)
            {
                case null:
                    return;
                case NavigationPage navigationPage:
                    navigationPage.Navigation.NavigationStack.ToList().ForEach(Destroy);
                    break;
                case MultiPage<Page> multiPage:
                    multiPage.Children.ToList().ForEach(Destroy);
                    break;
            }

            // TryAdd fails for a view model that is already recorded. A page reached twice, once
            // through its container and once through its own pop, is therefore finished only once.
            if (page.BindingContext is AmpViewModel viewModel && Destroyed.TryAdd(viewModel, null))
            {
                try
                {
                    viewModel.OnDestroy();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"{viewModel.GetType().Name}.OnDestroy failed");
                }
            }
        }

        private static async Task<NavigationResult<TResult>> ShowForResult<TViewModel, TParameter, TResult>(TParameter parameter, bool modal)
            where TViewModel : AmpViewModel, IAmpViewModel<TParameter, TResult>
        {
            // RunContinuationsAsynchronously keeps the caller's continuation off the stack of the
            // view model code that completes the task.
            var closeTask = new TaskCompletionSource<NavigationResult<TResult>>(TaskCreationOptions.RunContinuationsAsynchronously);
            await Show<TViewModel>(viewModel =>
            {
                // CloseTask is set before OnPrepare, so OnPrepare can already complete it.
                viewModel.CloseTask = closeTask;
                viewModel.OnPrepare(parameter);
            }, modal);
            // Waits past the push for the view model's answer. If the view model never completes
            // the task, this never returns.
            return await closeTask.Task;
        }

        private static Task<TViewModel> Show<TViewModel>(Action<TViewModel> prepare, bool modal) where TViewModel : AmpViewModel
        {
            return OnMainThread(async () =>
            {
                var viewModel = AppContainer.Resolve<TViewModel>();
                // prepare runs before the page is built, so the page is bound to a view model that
                // is already prepared.
                prepare?.Invoke(viewModel);
                var page = CreatePage(viewModel);
                if (modal)
                {
                    // The handler is subscribed on modal pushes, once per Application instance.
                    ListenToModalPops();
                    // Each modal gets its own AmpNavigationPage so pages can be pushed inside it.
                    await Application.Current.MainPage.Navigation.PushModalAsync(new AmpNavigationPage(page));
                }
                else
                {
                    var top = TopPage();
                    // Pushes into the top-most modal when one is open, otherwise onto the main
                    // page. A NavigationPage is pushed through directly.
                    await (top is NavigationPage navigationPage ? navigationPage.PushAsync(page) : top.Navigation.PushAsync(page));
                }
                // OnStart runs only after the push task has completed.
                await Start(viewModel);
                return viewModel;
            });
        }

        /// <summary>
        /// Swallows and logs OnStart failures so navigation still hands back the view model.
        /// </summary>
        private static async Task Start(AmpViewModel viewModel)
        {
            try
            {
                await viewModel.OnStart();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{viewModel.GetType().Name}.OnStart failed");
            }
        }

        private static Page TopPage()
        {
            var mainPage = Application.Current.MainPage;
            // The last modal is the top-most one. With no modal open, LastOrDefault gives null and
            // the main page is used.
            return mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage;
        }

        // A modal closed by the back button still destroys its pages.
        private static void ListenToModalPops()
        {
            var application = Application.Current;
            // Compares against the last Application subscribed, so a new Application instance gets
            // its own handler.
            if (application != _listenedApplication)
            {
                application.ModalPopped += (sender, e) => Destroy(e.Modal);
                _listenedApplication = application;
            }
        }

        private static Page CreatePage(AmpViewModel viewModel)
        {
            // GetOrAdd may run FindPageType more than once under contention. Activator needs the
            // public parameterless constructor that IsPage checks for.
            var page = (Page)Activator.CreateInstance(PageTypes.GetOrAdd(viewModel.GetType(), FindPageType));
            // BindingContext is set after construction, so a page constructor still sees a null
            // BindingContext.
            page.BindingContext = viewModel;
            return page;
        }

        // A concrete subclass of the base page type closed over the view model (its assembly first), else XxxViewModel → XxxPage.
        private static Type FindPageType(Type viewModelType)
        {
            if (_basePageType != null)
            {
                // For OrdersViewModel and the base AmpContentPage<>, the closed type is
                // AmpContentPage<OrdersViewModel>, and any creatable page deriving from it
                // matches.
                var closedType = _basePageType.MakeGenericType(viewModelType);
                // The view model's assembly comes first and Distinct drops its second occurrence,
                // so a match there wins over one elsewhere.
                var found = new[] { viewModelType.Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct()
                    .SelectMany(TypesOf).FirstOrDefault(type => IsPage(type) && closedType.IsAssignableFrom(type));
                if (found != null)
                {
                    return found;
                }
            }

            // Fallback: OrdersViewModel becomes OrdersPage, searched only in the view model's
            // assembly. Replace changes every occurrence of ViewModel in the name.
            var name = viewModelType.Name.Replace("ViewModel", "Page");
            return TypesOf(viewModelType.Assembly).FirstOrDefault(type => IsPage(type) && type.Name == name)
                ?? throw new InvalidOperationException($"No page found for {viewModelType.FullName}");
        }

        private static bool IsPage(Type type)
        {
            // Keeps only types Activator.CreateInstance can build: non-abstract, closed, and with
            // a public parameterless constructor.
            return typeof(Page).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters && type.GetConstructor(Type.EmptyTypes) != null;
        }

        private static Type[] TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // An assembly whose types only partly load still yields the ones that loaded. The
                // failed ones appear as null entries in ex.Types.
                return ex.Types.Where(type => type != null).ToArray();
            }
        }

        private static Task<T> OnMainThread<T>(Func<Task<T>> action)
        {
            // When already on the UI thread, the action runs inline and its own task is returned.
            if (!Device.IsInvokeRequired)
            {
                return action();
            }

            // Otherwise the completion source carries the result or exception back from the
            // UI-thread lambda, which is async void and would otherwise lose both.
            var completion = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    completion.SetResult(await action());
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });
            return completion.Task;
        }
    }
}
