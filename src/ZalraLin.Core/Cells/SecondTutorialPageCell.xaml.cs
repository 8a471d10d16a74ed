/*
 * Code-behind for a XAML content view compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecondTutorialPageCell : ContentView
    {
        public SecondTutorialPageCell()
        {
            // Builds the view tree declared in the paired markup.
            InitializeComponent();
        }
    }
}
