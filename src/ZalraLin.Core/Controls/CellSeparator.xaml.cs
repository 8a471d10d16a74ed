/*
 * A BoxView whose look comes entirely from its XAML, loaded by InitializeComponent.
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    public partial class CellSeparator : BoxView
    {
        public CellSeparator()
        {
            InitializeComponent();
        }
    }
}
