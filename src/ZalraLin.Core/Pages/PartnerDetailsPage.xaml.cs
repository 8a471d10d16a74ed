using ZalraLin.Core.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PartnerDetailsPage : BaseContentPage<PartnerDetailsViewModel>
	{
		public PartnerDetailsPage ()
		{
			InitializeComponent();
		}

        public void AddProfileToolbarItem()
        {
            IList<ToolbarItem> toolbarItems = base.ToolbarItems;

            var toobarItem = new ToolbarItem
            {
                Command = (BindingContext as PartnerDetailsViewModel).NavigateToProfileOrLogin,
                IconImageSource = "profile_filled"
            };
            toolbarItems.Add(toobarItem);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var ViewModel = (BindingContext as PartnerDetailsViewModel);

            if (ViewModel.HasOnlyOnePartner) AddProfileToolbarItem();
        }
    }
}
