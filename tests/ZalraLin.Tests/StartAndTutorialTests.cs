/*
 * Tests of app startup and the tutorial, run through AppDriver: which tabs a guest and a signed-in
 * user get, that sign-in survives a restart, and how the first-start tutorial is closed, leads to
 * register or login, and reopens from the profile. Each tutorial case calls ClearData first, so
 * the app starts as newly installed and shows the tutorial again.
 */
using System;
using System.Linq;
using Firebase.Messaging;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xunit;
using ZalraLin.Core.Cells;
using ZalraLin.Core.Pages;
using ZalraLin.Localization;
using ZalraLin.Tests.Support;

namespace ZalraLin.Tests
{
    public class StartTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public StartTests(AppDriver app) => _app = app;

        [Fact]
        public void A_guest_reaches_the_root_page_and_a_signed_in_user_stays_signed_in_after_a_restart()
        {
            _app.Start();

            // The seed's partners have coupons: the guest gets the tabs Home and Partners.
            Assert.Equal(new[] { typeof(HomePage), typeof(PartnersPage) }, Tabs());
            // The fixture unsubscribes every topic before the class runs, so a non-empty set shows
            // that the app subscribed during start.
            Assert.NotEmpty(FirebaseMessaging.Instance.Topics);
            Assert.Contains(typeof(Analytics), AppCenter.StartedServices);
            // The fixture turns Analytics off, so Enabled being true shows that the app turned it
            // back on.
            Assert.True(Analytics.Enabled);

            _app.SignIn("owner@zalralin.test", "Owner2026!");
            var signedIn = new[] { typeof(HomePage), typeof(PartnersPage), typeof(MyCouponsPage), typeof(LastMinuteOffersPage) };
            Assert.Equal(signedIn, Tabs());

            // Restart keeps the app data folder, so the signed-in tabs must come back without
            // signing in again.
            _app.Restart();
            Assert.Equal(signedIn, Tabs());
        }

        /// <summary>
        /// Reads the root page's tab types in display order.
        /// </summary>
        private Type[] Tabs() => _app.Run(() => ((RootPage)_app.Root()).Children.Select(tab => tab.GetType()).ToArray());
    }

    public class TutorialTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public TutorialTests(AppDriver app) => _app = app;

        [Fact]
        public void The_tutorial_shows_on_a_first_start_closes_to_home_leads_to_register_or_login_and_opens_from_the_profile()
        {
            var tutorial = FirstStart();
            var carousel = _app.One<CarouselView>(tutorial);
            // Only the carousel's direct children are taken, one cell for each tutorial page.
            var cells = _app.Run(() => carousel.Descendants().Where(cell => cell.Parent == carousel).Select(cell => cell.GetType()).ToArray());
            Assert.Equal(new[] { typeof(FirstTutorialPageCell), typeof(SecondTutorialPageCell), typeof(ThirdTutorialPageCell) }, cells);
            Assert.Equal("onboarding01_EN.png", _app.Run(() => ((FileImageSource)carousel.Descendants().OfType<Image>().First().Source).File));
            // The tutorial's only toolbar item closes it to Home.
            _app.Tap(tutorial.ToolbarItems.Single());
            _app.Top<HomePage>();

            _app.Tap(LastPageButton(FirstStart(), Master.register_register));
            _app.Top<RegisterPage>();

            _app.Tap(LastPageButton(FirstStart(), Master.tutorial_already_have_account));
            _app.Top<LoginPage>();

            _app.Back();
            _app.SignIn("camper@zalralin.test", "Camper2026!");
            _app.TapProfile();
            _app.Tap(_app.Button(_app.Top<ProfilePage>(), Master.show_tutorial_again));
            var register = _app.Button(_app.Top<TutorialPage>(), Master.register_register);
            // Opened from the profile, the tutorial hides register from an account that is already
            // signed in.
            Assert.False(_app.Run(() => register.IsVisible));
        }

        private TutorialPage FirstStart()
        {
            _app.ClearData();
            _app.Start(closeTutorial: false);
            return _app.Top<TutorialPage>();
        }

        private Button LastPageButton(TutorialPage tutorial, string text)
        {
            // Position 2 is the third and last tutorial page, the one that holds the register and
            // login buttons.
            _app.Swipe(_app.One<CarouselView>(tutorial), 2);
            return _app.Button(_app.One<ThirdTutorialPageCell>(tutorial), text);
        }
    }
}
