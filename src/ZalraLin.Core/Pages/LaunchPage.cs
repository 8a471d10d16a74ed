/*
 * Shows a splash view: a green stack holding one image, centred across and down, with the
 * navigation bar hidden.
 */
using Xamarin.Forms;

using ZalraLin.Core.ViewModels;

namespace ZalraLin.Core.Pages
{
    public class LaunchPage : BaseContentPage<LaunchViewModel>
    {
        public LaunchPage()
        {
            // Without this, a NavigationPage host would draw its bar above the splash.
            NavigationPage.SetHasNavigationBar(this, false);

            var layout = new StackLayout
            {
                BackgroundColor = AppColors.Green,

                Children =
                {
                    new Image
                    {
                        // The vertical CenterAndExpand option lets the image take the stack's
                        // spare height, so it sits mid-screen.
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Source = "logoSplashGoCamping"
                    }
                }
            };

            Content = layout;
        }
    }
}
