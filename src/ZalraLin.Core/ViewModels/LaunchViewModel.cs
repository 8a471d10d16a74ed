/*
 * Decides at launch whether the app runs in guest mode and installs the matching root page. When
 * the Apple sign-in state has to be checked, the root page is set up only inside the callback that
 * reports whether the user is still signed in, and cached user info is cleared first when they are
 * not.
 */
using System.Threading.Tasks;
using ZalraLin.Core.Notifications;
using ZalraLin.Core.Services;
using ZalraLin.Core.Extensions;
using Amp.Forms.Ioc;
using Xamarin.Forms;

namespace ZalraLin.Core.ViewModels
{

    public class LaunchViewModel : BaseViewModel
	{
        public override async Task OnAppearing(bool firstTime)
        {
            //allows to assure that it won't happen many times
            if (firstTime)
            {
                var appleSignInService = AppContainer.Resolve<IAppleSignInService>();
                if (await appleSignInService.ShouldCheckLogin())
                {
                    await appleSignInService.IsStillLoggedIn(async loggedIn =>
                    {
                        if (!loggedIn)
                        {
                            await CacheService.ClearUserInfo();
                        }
                        // The callback hands the root-page change to the main thread.
                        Device.BeginInvokeOnMainThread(async () => await InitRootPage());
                    });
                }
                else
                {
                    await InitRootPage();
                }
            }
        }

        public async Task InitRootPage()
        {
            // Guest mode means no cached "sc_auth" entry. The same flag then drives the guest-mode
            // service and the root page, and the topic subscription runs in between.
            var isGuestMode = !(await CacheService.Exists("sc_auth"));

            GuestModeService.SetGuestMode(isGuestMode);
            await NotificationHelper.SubscribeToTopic();
            await App.ChangeRootPageIfNeeded(isGuestMode);
        }
	}
}
