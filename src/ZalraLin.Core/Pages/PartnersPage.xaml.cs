/*
 * Code-behind for a Xamarin.Forms page with build-time compiled XAML, whose base page is typed on
 * PartnersViewModel.
 */
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PartnersPage : BaseContentPage<ViewModels.PartnersViewModel> 
    {
        public PartnersPage()
        {
            // Builds the XAML-declared elements; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
