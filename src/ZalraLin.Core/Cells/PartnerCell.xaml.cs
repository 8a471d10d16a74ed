/*
 * Backs a Xamarin.Forms list cell whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PartnerCell : Xamarin.Forms.ViewCell
    {
        public PartnerCell()
        {
            // Builds the cell's views from its XAML.
            InitializeComponent();
        }
    }
}
