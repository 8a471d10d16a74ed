/*
 * Xamarin.Forms list cell that adjusts heights on iOS only: the constructor fixes the city label
 * and bottom layout at 20 units, and each binding-context change resizes the name label from the
 * bound item's Name.
 */
using ZalraLin.Core.Helpers;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampingCell : ViewCell
    {
        const int _requiredHeight = 20;

        public CampingCell()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                lblCity.HeightRequest = _requiredHeight;
                layoutBottom.HeightRequest = _requiredHeight;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var item = BindingContext as CampingItemViewModel;
            // A null or non-CampingItemViewModel context, or any other platform, leaves lblName's
            // earlier HeightRequest unchanged.
            if (item == null || Device.RuntimePlatform != Device.iOS)
               return;

            //set the height of the name label to be maximum 2 lines (on iOS)
            lblName.HeightRequest = CellHelper.GetLabelHeightRequest(item.Name, 70, 25, true);
        }
    }
}
