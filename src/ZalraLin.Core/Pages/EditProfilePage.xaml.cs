/*
 * Code-behind for the profile-editing page, typed to EditProfileViewModel through its generic base
 * page.
 */
using ZalraLin.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
    [XamlFilePath("Pages/EditProfilePage.xaml")]
    public partial class EditProfilePage : BaseContentPage<EditProfileViewModel>
    {
        public EditProfilePage()
        {
            // Builds the layout declared in the XAML file; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
