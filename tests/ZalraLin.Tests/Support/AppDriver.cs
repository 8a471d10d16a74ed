using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Firebase.Messaging;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Facebook;
using Xamarin.Forms;
using Xunit;
using ZalraLin.Core.Cells;
using ZalraLin.Core.Controls;
using ZalraLin.Core.Pages;
using ZalraLin.Core.ViewModels;
using ZalraLin.Droid;
using Application = Xamarin.Forms.Application;

namespace ZalraLin.Tests.Support
{
    // Per test class: a fresh phone (Internet, no location, no Facebook account, no dialogs, no topics) with a fresh app data folder,
    // against a fresh API stand-in. The app starts through MainActivity; the test acts only as its user does, on the main thread.
    public class AppDriver : IAsyncLifetime
    {
        public ApiFixture Api { get; } = new ApiFixture();

        public ShownDialog LastAlert => UserDialogs.Instance.Shown.LastOrDefault(dialog => dialog.Kind == "Alert");

        public async Task InitializeAsync()
        {
            await Api.InitializeAsync();
            // Points the app's data at the fixture folder that ClearData later empties.
            Environment.SetEnvironmentVariable("ZALRALIN_APP_DATA", Api.CacheFolder);
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            Geolocation.SetLocation(null);
            FacebookAccount.SignedInToken = null;
            UserDialogs.Instance.Clear();
            UserDialogs.Instance.ConfirmAnswer = true;
            UserDialogs.Instance.PromptAnswer = null;
            DeviceRequests.Clear();
            foreach (var topic in FirebaseMessaging.Instance.Topics)
            {
                FirebaseMessaging.Instance.UnsubscribeFromTopic(topic);
            }
            // Starts disabled so a test can tell whether the app's start enables it.
            await Analytics.SetEnabledAsync(false);
        }

        public async Task DisposeAsync()
        {
            Phone.Stop();
            await Api.DisposeAsync();
        }

        // Opens the app (closing it first if it runs) and waits for its root page; the first-start tutorial is skipped unless asked for.
        public void Start(bool closeTutorial = true)
        {
            // Stopping first makes every Start a fresh launch, even while the app runs.
            Phone.Stop();
            Phone.Start(typeof(MainActivity).Assembly);
            // The root passes through LaunchPage first; a cold start gets up to 30 s.
            Wait(() => Root() is HomePage || Root() is RootPage, 30000);
            if (closeTutorial && TopPage() is TutorialPage tutorial)
            {
                Tap(tutorial.ToolbarItems.Single());
                // Waits until the tutorial is gone so callers find the page behind it.
                Wait(() => !(TopPage() is TutorialPage));
            }
        }

        public void Restart() => Start();

        // Settings > Apps > ZalraLin > Clear storage: the app stops and next starts as just installed.
        public void ClearData()
        {
            Phone.Stop();
            // Recreated empty at the same path, because the environment variable still names it.
            Directory.Delete(Api.CacheFolder, true);
            Directory.CreateDirectory(Api.CacheFolder);
        }

        // The root page of the main navigation (LaunchPage, HomePage or RootPage).
        public Page Root() => Run(() => (Application.Current?.MainPage as NavigationPage)?.RootPage);

        // The page the user sees: the top modal (else the main page), down through navigation and tab pages.
        public Page TopPage() => Run(() =>
        {
            var main = Application.Current?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            // A container without a current page is returned itself.
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                page = container.CurrentPage;
            }
            return page;
        });

        public TPage Top<TPage>(int timeoutMs = 15000) where TPage : Page
        {
            TPage top = null;
            // The assignment inside the condition keeps the page that satisfied it.
            Wait(() => (top = TopPage() as TPage) != null, timeoutMs);
            return top;
        }

        // The first element of type T under root (that matches), waiting for it to show up.
        public T One<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            T found = null;
            // With no match given, any element of type T counts.
            Wait(() => (found = root.Descendants().OfType<T>().FirstOrDefault(e => match?.Invoke(e) ?? true)) != null);
            return found;
        }

        public T Find<T>(Element root, string name) where T : Element
        {
            // A missing name fails with the current screen in the message, not a null.
            return Run(() => root.FindByName<T>(name)) ?? throw new InvalidOperationException($"No {typeof(T).Name} named {name} on {Phone.Screen}.");
        }

        public Button Button(Element root, string text) => One<Button>(root, button => button.Text == text);

        public void Tap(Button button) => Run(button.SendClicked);

        public void Tap(MenuItem item) => Run(item.Activate);

        /// <summary>
        /// Fires every tap recognizer on the view; a view with none is left untouched.
        /// </summary>
        public void Tap(View view) => Run(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(tap => tap.SendTapped(view)));

        public void Type(Entry entry, string text) => Run(() =>
        {
            // Text is set before Completed so its handlers see the new value.
            entry.Text = text;
            entry.SendCompleted();
        });

        public void Search(SearchBar searchBar, string text) => Run(() =>
        {
            searchBar.Text = text;
            searchBar.OnSearchButtonPressed();
        });

        public void Toggle(Switch toggle, bool on) => Run(() => toggle.IsToggled = on);

        public void Swipe(CarouselView carousel, int position) => Run(() => carousel.Position = position);

        public TPage SelectTab<TPage>() where TPage : Page => Run(() =>
        {
            // Only valid while the root is a TabbedPage; a missing tab of TPage throws from First.
            var tabs = (TabbedPage)Root();
            var tab = tabs.Children.OfType<TPage>().First();
            tabs.CurrentPage = tab;
            return tab;
        });

        public void TapRow(ListView list, int index) => Run(() => list.NotifyRowTapped(index));

        public void TapRow(ListView list, int group, int index) => Run(() => list.NotifyRowTapped(group, index));

        public void ScrollTo(ListView list, object item) => Run(() => list.SendItemAppearing(item));

        public void PullToRefresh(ListView list) => Run(list.BeginRefresh);

        public void Back() => Run(() =>
        {
            var main = Application.Current.MainPage;
            (main.Navigation.ModalStack.LastOrDefault() ?? main).SendBackButtonPressed();
        });

        // Home's profile button: the profile when signed in, else the login page.
        public void TapProfile()
        {
            var home = Top<HomePage>();
            // The item is picked by its bound command, so toolbar order or icons don't matter.
            Tap(Run(() => home.ToolbarItems.First(item => item.Command == ((HomeViewModel)home.BindingContext).NavigateToProfileOrLogin)));
        }

        // From Home through the login page, as the user does; returns once the signed-in root page shows.
        public void SignIn(string email, string password)
        {
            TapProfile();
            var login = Top<LoginPage>();
            Type(One<Entry>(Find<View>(login, "EmailEntry")), email);
            Type(One<Entry>(Find<View>(login, "PasswordEntry")), password);
            // Signed in means the root has the MyCoupons tab and the login page is no longer on
            // top.
            Wait(() => Root() is RootPage root && root.Children.OfType<MyCouponsPage>().Any() && !(TopPage() is LoginPage));
        }

        public void Wait(Func<bool> condition, int timeoutMs = 15000) => Phone.WaitUntil(condition, timeoutMs);

        public void Run(Action action) => Phone.Run(action);

        public T Run<T>(Func<T> func) => Phone.Run(func);

        // The texts of the labels the user sees under root (the label and all its parents visible).
        public string[] ShownTexts(Element root) => Run(() => root.Descendants().OfType<Label>().Where(IsShown).Select(label => label.Text).ToArray());

        public bool IsShown(Element element) => Run(() =>
        {
            // Any invisible ancestor hides the element, whatever its own IsVisible says.
            for (; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                {
                    return false;
                }
            }
            return true;
        });

        // From Home (on top): the camping card of the listed campground of that name.
        public CampingCardPage OpenCampground(string name)
        {
            var list = One<InfiniteListView>(Top<HomePage>());
            // Stays -1 until a cell shows the name; the row is the cell's position among the
            // list's CampingCells.
            var index = -1;
            Wait(() => (index = Run(() => list.Descendants().OfType<CampingCell>().ToList().FindIndex(cell => ShownTexts(cell).Contains(name)))) >= 0);
            TapRow(list, index);
            return Top<CampingCardPage>();
        }

        // The campground names the list shows, in order.
        public string[] CampgroundNames(ListView list) => Run(() => list.Descendants().OfType<CampingCell>().Select(cell => cell.FindByName<Label>("lblName").Text).ToArray());
    }
}
