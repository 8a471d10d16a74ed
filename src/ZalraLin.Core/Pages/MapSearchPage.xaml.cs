/*
 * Page bound to MapSearchViewModel that, each time it appears, asks its CustomMap to reselect a
 * pin through an optional callback.
 */
using ZalraLin.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapSearchPage : BaseContentPage<MapSearchViewModel>
    {
        public MapSearchPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Nothing happens when no callback has been assigned.
            CustomMap.SelectPinAgain?.Invoke();
        }
    }
}
