/*
 * Builds a compiled-XAML page for the filter view model, setting a custom visual before loading
 * its markup.
 */
using ZalraLin.Core.ViewModels;
using ZalraLin.Core.Visuals;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoreFiltersPage : BaseContentPage<MoreFiltersViewModel>
    {
        public MoreFiltersPage() : base()
        {
            // Set first, so controls built by InitializeComponent find it already on their parent
            // page.
            Visual = new ZalraLinVisual();
            InitializeComponent();
        }
    }
}
