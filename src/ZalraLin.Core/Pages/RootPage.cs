/*
 * Builds the tabbed root once a RootViewModel arrives as binding context: each tab's view model is
 * resolved from the container, optionally prepared, then bound to a new page of the matching type.
 * Which tabs appear depends on how many partners the view model holds and on guest mode, and the
 * view model's search-mode callback is wired to enable or disable every tab after the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amp.Forms.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using ZalraLin.Client.Models;
using ZalraLin.Core.Effects;
using ZalraLin.Core.ViewModels;

namespace ZalraLin.Core.Pages
{
    // The root when signed in or when partners have coupons: bottom tabs for Home, the partners, My coupons and Last-minute offers.
    public class RootPage : Xamarin.Forms.TabbedPage
    {
        public RootPage()
        {
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            Effects.Add(new NoShiftEffect());
            BarBackgroundColor = AppColors.TabBarColor;
            SelectedTabColor = AppColors.Green;
            UnselectedTabColor = AppColors.TabBarIconTintColor;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The Children.Any() guard keeps a second binding context change from adding a second
            // set of tabs; any other binding context type leaves the page as it is.
            if (!(BindingContext is RootViewModel viewModel) || Children.Any())
            {
                return;
            }

            AddTab<HomePage, HomeViewModel>(home => home.OnPrepare(false));
            var partners = viewModel.Partners ?? new List<Partner>();
            // A single partner gets its details page directly, several get the list page, and none
            // adds no partner tab.
            if (partners.Count == 1)
            {
                AddTab<PartnerDetailsPage, PartnerDetailsViewModel>(details => details.SetPartnerCoupons(partners[0]));
            }
            else if (partners.Count > 1)
            {
                AddTab<PartnersPage, PartnersViewModel>(list => list.SetPartners(partners));
            }

            // Guests get neither My coupons nor Last-minute offers, so in that case Home may be
            // the only tab.
            if (!viewModel.IsGuestMode())
            {
                AddTab<MyCouponsPage, MyCouponsViewModel>(null);
                AddTab<LastMinuteOffersPage, LastMinuteOffersViewModel>(null);
            }

            // While Home searches, the other tabs are locked (greyed out).
            viewModel.OnSearchModeChanged = message => Children.Skip(1).ToList().ForEach(tab => tab.IsEnabled = !message.IsSearchMode);
        }

        private void AddTab<TPage, TViewModel>(Action<TViewModel> prepare) where TPage : Page, new()
        {
            var viewModel = AppContainer.Resolve<TViewModel>();
            // Preparation runs before the page exists and is bound, so the page first sees a
            // prepared view model; a null action skips it.
            prepare?.Invoke(viewModel);
            Children.Add(new TPage { BindingContext = viewModel });
        }
    }
}
