/*
 * Code-behind for a XAML page whose view model type, MyCouponsViewModel, is supplied to
 * BaseContentPage.
 */
using Xamarin.Forms.Xaml;
using ZalraLin.Core.ViewModels;

namespace ZalraLin.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCouponsPage : BaseContentPage<MyCouponsViewModel>
    {
        public MyCouponsPage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
