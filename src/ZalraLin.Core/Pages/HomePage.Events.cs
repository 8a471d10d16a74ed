/*
 * Keeps the banner image at its source aspect ratio once it loads, focuses the search bar when the
 * page appears in search mode, and makes the back button leave search mode before navigating back.
 */
using ZalraLin.Core.ViewModels;
using Xamarin.Forms;

namespace ZalraLin.Core.Pages
{
    public partial class HomePage : BaseContentPage<HomeViewModel>
    {
        private void BannerImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var width = bannerImage.Width;
                // Height over width: a 400x200 source gives 0.5, so a 300-wide banner gets height
                // 150.
                var ratio = (double)e.ImageInformation.OriginalHeight / (double)e.ImageInformation.OriginalWidth;
                bannerImage.HeightRequest = width * ratio;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel.IsSearchMode)
            {
                searchBar.Focus();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (ViewModel.IsSearchMode)
            {
                ViewModel.IsSearchMode = false;
                // Returning true consumes the press, so the page stays open.
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
