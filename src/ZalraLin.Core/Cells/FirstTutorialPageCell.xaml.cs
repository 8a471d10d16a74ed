/*
 * Code-behind for a Xamarin.Forms view whose content is defined in XAML.
 */
using Xamarin.Forms;


namespace ZalraLin.Core.Cells
{
    public partial class FirstTutorialPageCell : ContentView
    {
        public FirstTutorialPageCell()
        {
            // Builds the XAML-declared children; the view is empty without it.
            InitializeComponent();
        }
    }
}
