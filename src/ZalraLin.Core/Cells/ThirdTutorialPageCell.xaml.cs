using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Cells
{
    public partial class ThirdTutorialPageCell : ContentView
    {
        public ThirdTutorialPageCell()
        {
            InitializeComponent();
        }
    }
}
