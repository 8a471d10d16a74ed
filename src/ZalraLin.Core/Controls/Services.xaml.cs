/*
 * Code-behind for a StackLayout control whose constructor loads its content from compiled XAML
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Services : StackLayout
    {
        public Services()
        {
            InitializeComponent();
        }
    }
}
