/*
 * Page class whose view model type is fixed through its generic base.
 */
using ZalraLin.Core.ViewModels;

namespace ZalraLin.Core.Pages
{
    public partial class ResetPasswordPage : BaseContentPage<ResetPasswordViewModel>
    {
        public ResetPasswordPage()
        {
            // Builds the controls declared in this page's XAML.
            InitializeComponent();
        }
    }
}
