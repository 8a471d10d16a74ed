/*
 * Code-behind for a StackLayout whose child views are defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Activities : StackLayout
    {
        public Activities()
        {
            // Creates the XAML-defined child views, which don't exist until this runs.
            InitializeComponent();
        }
    }
}
