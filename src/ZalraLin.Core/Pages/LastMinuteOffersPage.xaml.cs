/*
 * Code-behind for a XAML-compiled page whose base page is parameterised with
 * LastMinuteOffersViewModel.
 */
using Xamarin.Forms.Xaml;

using ZalraLin.Core.ViewModels;

namespace ZalraLin.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastMinuteOffersPage : BaseContentPage<LastMinuteOffersViewModel>
    {
        #region Constructors

        public LastMinuteOffersPage()
        {
            // Creates the controls declared in the page's XAML, so it must run before any of them
            // are used.
            InitializeComponent();
        }

        #endregion
    }
}
