/*
 * Code-behind for a XAML page whose generic base page ties it to FilterDetailsViewModel.
 */
using ZalraLin.Core.ViewModels;
using ZalraLin.Core.Visuals;

namespace ZalraLin.Core.Pages
{
    public partial class FilterDetailsPage : BaseContentPage<FilterDetailsViewModel>
    {
        public FilterDetailsPage()
        {
            // The visual is set before InitializeComponent, so it is already in place when the
            // XAML controls are built.
            Visual = new ZalraLinVisual();
            InitializeComponent();
        }
    }
}
