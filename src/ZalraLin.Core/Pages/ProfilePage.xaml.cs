/*
 * Defines a XAML-backed page whose generic base is parameterized with ProfileViewModel.
 */
using ZalraLin.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ProfilePage : BaseContentPage<ProfileViewModel> {
        public ProfilePage ()
        {
            // Builds the controls declared in this page's XAML markup.
            InitializeComponent ();
        }
    }
}
