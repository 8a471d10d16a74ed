/*
 * Builds the tutorial screen in code: a toolbar skip item bound to the view model's close command,
 * and a carousel whose items come from PagesList. The indicator sits under the carousel and is
 * linked to it, and a template selector picks each card's cell type from the item's order.
 */
using Xamarin.Forms;
using ZalraLin.Core.Cells;
using ZalraLin.Core.ViewModels;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;

namespace ZalraLin.Core.Pages
{
    // The three tutorial cards in a carousel, with a skip button.
    public class TutorialPage : BaseContentPage<TutorialViewModel>
    {
        public TutorialPage()
        {
            Title = Master.tutorial_title;

            var skipItem = new ToolbarItem { Text = Master.tutorial_skip };
            skipItem.SetBinding(MenuItem.CommandProperty, nameof(TutorialViewModel.CloseCommand));
            ToolbarItems.Add(skipItem);

            var indicator = new IndicatorView
            {
                IndicatorColor = AppColors.CarouselIndicatorGray,
                SelectedIndicatorColor = AppColors.CarouselIndicatorBlack,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 15)
            };

            var carousel = new CarouselView
            {
                ItemTemplate = new TutorialCellSelector(),
                IndicatorView = indicator,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            carousel.SetBinding(CarouselView.ItemsSourceProperty, nameof(TutorialViewModel.PagesList));
            // Two-way, so swiping updates CurrentPage and setting CurrentPage in the view model
            // moves the carousel.
            carousel.SetBinding(CarouselView.PositionProperty, new Binding(nameof(TutorialViewModel.CurrentPage), BindingMode.TwoWay));

            Content = new StackLayout { Children = { carousel, indicator } };
        }

        private class TutorialCellSelector : DataTemplateSelector
        {
            private readonly DataTemplate[] _cells =
            {
                new DataTemplate(typeof(FirstTutorialPageCell)),
                new DataTemplate(typeof(SecondTutorialPageCell)),
                new DataTemplate(typeof(ThirdTutorialPageCell))
            };

            /// <summary>
            /// ItemOrder indexes the array directly: 0, 1 and 2 give the first, second and third
            /// cell, any other value throws, and an item that is not a TutorialItemViewModel fails
            /// the cast.
            /// </summary>
            protected override DataTemplate OnSelectTemplate(object item, BindableObject container) => _cells[((TutorialItemViewModel)item).ItemOrder];
        }
    }
}
