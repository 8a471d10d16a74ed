/*
 * One page of the onboarding tutorial. The constructor's order picks the page's localized title
 * and text, and an image variant chosen by the current culture. The two commands close the current
 * modal and open registration or login as a new modal, and each is created lazily once and then
 * reused. IsFromProfile is stored for binding.
 */
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using Amp.Forms.ViewModels;
using ZalraLin.Localization;
using System.Globalization;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class TutorialItemViewModel : AmpNotifyPropertyChanged
    {

        #region Fields

        private string _text;
        private int _itemOrder;
        private string _title;
        private string _image;
        private bool _isFromProfile;
        private AsyncCommand _navigateToCreateAccountCommand;
        private AsyncCommand _navigateToLoginCommand;

        #endregion

        #region Properties

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public int ItemOrder
        {
            get => _itemOrder;
            set => SetProperty(ref _itemOrder, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        public bool IsFromProfile
        {
            get => _isFromProfile;
            set => SetProperty(ref _isFromProfile, value);
        }

        #endregion

        #region Commands

        /// <summary>
        /// The pop runs before the push so the register page replaces the tutorial modal instead of
        /// stacking above it.
        /// </summary>
        public AsyncCommand NavigateToCreateAccountCommand => _navigateToCreateAccountCommand ?? (_navigateToCreateAccountCommand = new AsyncCommand(async () =>
        {
            await NavigationHelper.PopModalAsync();
            await NavigationHelper.PushModalAsync<RegisterViewModel>();
        }));

        /// <summary>
        /// Same pop-then-push order, leading to login.
        /// </summary>
        public AsyncCommand NavigateToLoginCommand => _navigateToLoginCommand ?? (_navigateToLoginCommand = new AsyncCommand(async () =>
        {
            await NavigationHelper.PopModalAsync();
            await NavigationHelper.PushModalAsync<LoginViewModel>();
        }));

        #endregion

        #region Constructor

        public TutorialItemViewModel(int order, bool isFromProfile = false)
        {
            ItemOrder = order;
            IsFromProfile = isFromProfile;

            // Only orders 0, 1 and 2 fill content; any other order leaves Title, Text and Image
            // null.
            switch (ItemOrder)
            {
                case 0:

                    Title = Master.first_tutorial_page_title;
                    Text = Master.first_tutorial_page_text;
                    // Any culture name containing "en", such as "en-CA", picks the English image;
                    // others, such as "fr-CA", get the French one.
                    Image = CultureInfo.CurrentCulture.Name.ToLowerInvariant().Contains("en") ? "onboarding01_EN.png" : "onboarding01_FR.png";
                    break;

                case 1:

                    Title = Master.second_tutorial_page_title;
                    Text = Master.second_tutorial_page_text;
                    Image = CultureInfo.CurrentCulture.Name.ToLowerInvariant().Contains("en") ? "onboarding02_EN.png" : "onboarding02_FR.png";
                    break;

                case 2:

                    Title = Master.third_tutorial_page_title;
                    Text = Master.third_tutorial_page_text;
                    Image = CultureInfo.CurrentCulture.Name.ToLowerInvariant().Contains("en") ? "onboarding03_EN.png" : "onboarding03_FR.png";
                    break;
            }
        }

        #endregion
    }
}
