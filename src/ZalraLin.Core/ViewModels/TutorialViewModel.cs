/*
 * Builds a fixed set of three tutorial pages when prepared, giving each its index and the boolean
 * navigation parameter. It tracks the current page index for binding and closes by popping the
 * modal page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Core.ViewModels.ItemsViewModel;

namespace ZalraLin.Core.ViewModels
{
    public class TutorialViewModel : BaseViewModel<bool>
    {
        private int _currentPage;
        private List<TutorialItemViewModel> _pagesList;
        private AsyncCommand _closeCommand;

        /// <summary>
        /// PagesList stays null until OnPrepare runs. The pages get indices 0 to 2, and every page
        /// gets the same flag.
        /// </summary>
        public override void OnPrepare(bool parameter)
        {
            PagesList = new List<TutorialItemViewModel>()
            {
                new TutorialItemViewModel(0, parameter),
                new TutorialItemViewModel(1, parameter),
                new TutorialItemViewModel(2, parameter),
            };
        }

        /// <summary>
        /// Holds a page index that can be bound; this class sets no range on it.
        /// </summary>
        public int CurrentPage
        {
            get => _currentPage;
            set => SetProperty(ref _currentPage, value);
        }

        public List<TutorialItemViewModel> PagesList
        {
            get => _pagesList;
            set => SetProperty(ref _pagesList, value);
        }

        private async Task Close()
        {
            await NavigationHelper.PopModalAsync();
        }

        public AsyncCommand CloseCommand => _closeCommand ?? (_closeCommand = new AsyncCommand(Close));

    }
}
