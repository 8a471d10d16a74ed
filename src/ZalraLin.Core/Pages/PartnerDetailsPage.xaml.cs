/*
 * Shows partner details and, when the binding context is set and reports only one partner, adds a
 * profile toolbar button bound to the view model's profile-or-login command.
 */
using ZalraLin.Core.ViewModels;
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

        /// <summary>
        /// Takes its command from the current binding context, so call it only once that context is
        /// a PartnerDetailsViewModel.
        /// </summary>
        public void AddProfileToolbarItem()
        {
            var toolbarItem = new ToolbarItem
            {
                Command = (BindingContext as PartnerDetailsViewModel).NavigateToProfileOrLogin,
                IconImageSource = "profile_filled"
            };
            ToolbarItems.Add(toolbarItem);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Each binding-context change with a single partner adds another toolbar item.
            if (ViewModel.HasOnlyOnePartner) AddProfileToolbarItem();
        }
    }
}
