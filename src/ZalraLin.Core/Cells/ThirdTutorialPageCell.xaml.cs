/*
 * Code-behind for a ContentView whose layout comes entirely from its XAML.
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Cells
{
    public partial class ThirdTutorialPageCell : ContentView
    {
        public ThirdTutorialPageCell()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
