/*
 * Code-behind for a Xamarin.Forms page typed on CampingCardViewModel, with its XAML compiled at
 * build time.
 */
using ZalraLin.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampingCardPage : BaseContentPage<CampingCardViewModel>
    {
        public CampingCardPage()
        {
            // Builds the controls declared in the XAML, so they exist before anything uses them.
            InitializeComponent();
        }
    }
}
