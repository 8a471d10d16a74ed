/*
 * Navigation page that hands its root and each page later pushed onto it to the static
 * NavigationPageInit hook. It also passes each popped page to NavigationHelper.Destroy. Failures
 * in the hook are logged, so they cannot stop construction or a push.
 */
using System;
using Amp.Forms.Navigation;
using Amp.Logging;
using Xamarin.Forms;

namespace Amp.Forms.Pages
{
    public class AmpNavigationPage : NavigationPage
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<AmpNavigationPage>();

        public AmpNavigationPage(Page root) : base(root)
        {
            Init(root);
            Pushed += (sender, e) => Init(e.Page);
            Popped += (sender, e) => NavigationHelper.Destroy(e.Page);
        }

        // Handed (navigation page, page) for the root page and every page pushed onto it.
        public static Action<(NavigationPage, Page)> NavigationPageInit { get; set; }

        private void Init(Page page)
        {
            try
            {
                NavigationPageInit?.Invoke((this, page));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "NavigationPageInit failed");
            }
        }
    }
}
