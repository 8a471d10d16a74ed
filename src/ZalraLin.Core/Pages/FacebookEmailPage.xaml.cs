/*
 * Compiled-XAML page bound to FacebookEmailViewModel that directs focus to its email entry when
 * created.
 */
using ZalraLin.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacebookEmailPage : BaseContentPage<FacebookEmailViewModel>
    {
        public FacebookEmailPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the XAML-named EmailEntry field.
            EmailEntry.FocusEntry();
        }
    }
}
