using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Amp.Forms.Navigation;
using Amp.Forms.Ioc;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Amp.Forms.Pages;
using ZalraLin.Client.Extensions;
using ZalraLin.Client.Models;
using ZalraLin.Core.Pages;
using ZalraLin.Core.ViewModels;

namespace ZalraLin.Core
{
    public partial class App : Application
    {
        #region Constants

        private const string AppCenteriOSKey = "<APPCENTER_IOS_APP_SECRET>";
        private const string AppCenterAndroidKey = "<APPCENTER_ANDROID_APP_SECRET>";

        #endregion

        #region Constructors

        /// <summary>
        /// Order matters here. The base page type and the navigation init action are set before any
        /// AmpNavigationPage is created, and InitializeComponent runs before the first page is
        /// built.
        /// </summary>
        public App()
        {
            // Set main navigation stack to use custom content page
            NavigationHelper.SetBasePageType(typeof(BaseContentPage<>));

            // sets static action that was delayed because it needs the navigationPage class
            AmpNavigationPage.NavigationPageInit = navigation =>
            {
                // Pages that are not IAmpContentPage keep the default navigation bar.
                if (navigation.Item2 is IAmpContentPage contentPage)
                    contentPage.CustomNavigationBar.SetCustomNavigationBar(navigation.Item1, false);
            };

            // Fills App.Resources with styles, converters and templates. Pages look these up by
            // key, so this must run before LaunchPage is constructed.
            InitializeComponent();

            var page = new LaunchPage();
            var viewModel = AppContainer.Resolve<LaunchViewModel>();
            page.BindingContext = viewModel;

            MainPage = new AmpNavigationPage(page);
        }

        #endregion

        #region Override

        protected override void OnStart()
        {
            // One string carries both platform secrets, and App Center picks the entry for the
            // running platform. Analytics and Crashes start together here.
            AppCenter.Start(
                $"ios={AppCenteriOSKey};" +
                $"android={AppCenterAndroidKey};",
                typeof(Analytics),
                typeof(Crashes));

            // Not awaited, so OnStart returns without waiting for analytics to be enabled.
            Analytics.SetEnabledAsync(true).FireAndForget();

            // Handle when your app starts
            base.OnStart();
        }

        #endregion

        #region Change Root Page

        /// <summary>
        /// Change root page depending on guest mode and available partner coupons
        /// </summary>
        /// <param name="isGuestMode">Whether the user is in guest mode</param>
        /// <param name="hideProgress">Passed to the home page when it becomes the root page</param>
        /// <returns>Task</returns>
        public static async Task ChangeRootPageIfNeeded(bool isGuestMode, bool hideProgress = false)
        {
            //Fetch partner coupons
            var partnerCoupons = await AppContainer.Resolve<HttpClient>().GetPartnerCoupons(!isGuestMode);
            // A failed fetch is treated as no coupons. A guest whose fetch fails therefore lands
            // on HomePage.
            var coupons = partnerCoupons.IsSuccessful ? partnerCoupons.Payload : new List<Partner>();

            // If guest mode enabled and no coupons, then root page will be HomePage, 
            if (isGuestMode && !coupons.Any())
            {
                // The two branches cover every case, so exactly one root page is set on each call.
                await NavigationHelper.SetRootPage<HomeViewModel, bool>(hideProgress);
            }
            // otherwise root page will be RootPage of CarouselView type
            else if (!isGuestMode || coupons.Any())
            {
                // A signed-in user always gets RootViewModel, even when the coupon list is empty.
                await NavigationHelper.SetRootPage<RootViewModel, List<Partner>>(coupons);
            }
        }

        #endregion

        #region Static Actions

        public static Action<string, bool> PostSuccessFacebookAction { get; set; }

        #endregion

        #region Override

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
        #endregion
    }
}
