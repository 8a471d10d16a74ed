/*
 * Loads the last-minute offers and shows them only to users who own a coupon book.
 * GetLastMinuteOffers makes three client calls in order: the coupon-book check, the offers, then
 * the current profile. It stops at the first call that fails for lack of connection or returns an
 * unsuccessful result, and EmptyOrLoadingTitle is then set to the empty-state text. HasCouponBook
 * is shared between that load and the messages from the two coupon-book purchase view models,
 * which the constructor subscribes to and OnDestroy unsubscribes from. The first appearance and
 * RefreshCommand both run the load.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Amp.Forms.Commands;
using Acr.UserDialogs;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.Messages;
using ZalraLin.Client.Extensions;
using ZalraLin.Client.Models;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalraLin.Core.ViewModels
{
    public class LastMinuteOffersViewModel : BaseViewModel
    {
        private bool _isRefreshing;
        /// <summary>
        /// Starts on the loading text, so the empty view reads as loading until the first load
        /// finishes or fails.
        /// </summary>
        private string _emptyOrLoadingTitle = Master.lastminuteoffers_loading_state;

        /// <summary>
        /// Starts true, so offers stay hidden until a load shows both a coupon book and a non-empty
        /// list.
        /// </summary>
        private bool _hasNoOffers = true;
        private string _offersCount;
        private bool _hasCouponBook = true;
        /// <summary>
        /// The load keeps this same collection instance and refills it with Clear and Add, so
        /// bindings to it stay attached.
        /// </summary>
        private ObservableCollection<LastMinuteOfferItemViewModel> _lastMinuteOffers = new ObservableCollection<LastMinuteOfferItemViewModel>();

        public LastMinuteOffersViewModel()
        {
            // Both purchase screens send under the same message name, and the subscriptions differ
            // only in sender type, so each one needs its own Subscribe here and a matching
            // Unsubscribe in OnDestroy.
            MessagingCenter.Subscribe<CouponBookPurchaseViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage", (sender, message) =>
            {
                OnHasCouponbookChanged(message);
            });

            MessagingCenter.Subscribe<CouponBookPurchasePreviewViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage", (sender, message) =>
            {
                OnHasCouponbookChanged(message);
            });
        }

        /// <summary>
        /// The sender types and the message name must match those used in the constructor, or the
        /// subscriptions stay in place after destruction.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            MessagingCenter.Unsubscribe<CouponBookPurchaseViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage");
            MessagingCenter.Unsubscribe<CouponBookPurchasePreviewViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage");
        }

        /// <summary>
        /// Nothing is refetched here. Without a coupon book the offers stay hidden whatever their
        /// count; with one, HasNoOffers follows the list already loaded, so 3 loaded offers give
        /// false and 0 give true.
        /// </summary>
        private void OnHasCouponbookChanged(HasCouponBookMessage hasCouponBookMessage)
        {
            HasCouponBook = hasCouponBookMessage.HasCouponBook;

            if(HasCouponBook)
            {
                HasNoOffers = !LastMinuteOffers.Any();
            }
            else
            {
                HasNoOffers = true;
            }
        }

        /// <summary>
        /// Only the first appearance loads, behind a progress indicator. Later appearances keep the
        /// old list until a refresh.
        /// </summary>
        public override async Task OnAppearing(bool firstTime)
        {
            await base.OnAppearing(firstTime);
            if (firstTime)
            {
                await GetLastMinuteOffers().WithProgress();
            }
        }

        /// <summary>
        /// Every early return leaves LastMinuteOffers and OffersCount as they were after the
        /// previous load, so a failed refresh keeps the old items in the collection.
        /// </summary>
        public async Task GetLastMinuteOffers()
        {
            EmptyOrLoadingTitle = Master.lastminuteoffers_loading_state;

            var hasCouponBookResult = await Client.HasCouponBook();
            
            if (await hasCouponBookResult.CheckIsNotConnectedAndDisplayError(true))
            {
                HasCouponBook = false;
                EmptyOrLoadingTitle = Master.lastminuteoffers_empty_state;
                return;
            };

            if (!hasCouponBookResult.IsSuccessful)
            {
                HasCouponBook = false;
                EmptyOrLoadingTitle = Master.lastminuteoffers_empty_state;
                UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title).FireAndForget();
                return;
            }
            else
            {
                // A successful response with any status other than OK, such as 204, counts as
                // having no coupon book. Loading still continues, so the offers are still fetched
                // and counted.
                HasCouponBook = hasCouponBookResult.StatusCode == HttpStatusCode.OK;
            }

            // The offers are requested even without a coupon book. HasNoOffers then hides them,
            // but OffersCount is still set.
            var offersResult = await Client.GetLastMinuteOffers();
            if (await offersResult.CheckIsNotConnectedAndDisplayError(true))
            {
                HasNoOffers = true;
                EmptyOrLoadingTitle = Master.lastminuteoffers_empty_state;
                return;
            }

            if (!offersResult.IsSuccessful)
            {
                HasNoOffers = true;
                EmptyOrLoadingTitle = Master.lastminuteoffers_empty_state;
                UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title).FireAndForget();
                return;
            }

            // The profile is needed only for FullName, which is handed to every item view model.
            var profileResult = await Client.GetCurrentProfile();
            if (await profileResult.CheckIsNotConnectedAndDisplayError())
            {
                EmptyOrLoadingTitle = Master.lastminuteoffers_empty_state;
                return;
            }

            if (!profileResult.IsSuccessful)
            {
                EmptyOrLoadingTitle = Master.lastminuteoffers_empty_state;
                UserDialogs.Instance.Alert(Master.generic_error_message, Master.generic_error_title);
                return;
            }
            
            // With a coupon book and 0 offers this gives true; with no coupon book and 5 offers it
            // also gives true.
            HasNoOffers = !HasCouponBook || !offersResult.Payload.Safe().Any();
            // A count of 0 or 1 uses the singular format and 2 or more the plural one, so 1 gives
            // the singular string and 3 the plural string.
            OffersCount = offersResult.Payload.Safe().ToList().Count > 1 ? 
                                                            string.Format(Master.lastminuteoffers_plural_count, offersResult.Payload.Safe().ToList().Count) :
                                                            string.Format(Master.lastminuteoffers_count, offersResult.Payload.Safe().ToList().Count);

            // A null payload becomes an empty array, so the list ends up empty instead of
            // throwing.
            var lastMinuteOffersViewModels = (offersResult.Payload ?? new LastMinuteOffer[0])
                                                            .Select(lastMinuteOffer => new LastMinuteOfferItemViewModel(lastMinuteOffer, profileResult.Payload.FullName));


            LastMinuteOffers.Clear();

            foreach(var offer in lastMinuteOffersViewModels)
            {
                LastMinuteOffers.Add(offer);
            }

            // After a successful load the title switches to the empty-state text, which the view
            // shows only when HasNoOffers is true.
            EmptyOrLoadingTitle = Master.lastminuteoffers_empty_state;
        }

        #region properties

        public string EmptyOrLoadingTitle
        {
            get => _emptyOrLoadingTitle;
            set => SetProperty(ref _emptyOrLoadingTitle, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool HasNoOffers
        {
            get => _hasNoOffers;
            set => SetProperty(ref _hasNoOffers, value);
        }

        public string OffersCount
        {
            get => _offersCount;
            set => SetProperty(ref _offersCount, value);
        }

        public bool HasCouponBook
        {
            get => _hasCouponBook;
            set => SetProperty(ref _hasCouponBook, value);
        }

        public ObservableCollection<LastMinuteOfferItemViewModel> LastMinuteOffers
        {
            get => _lastMinuteOffers;
            set => SetProperty(ref _lastMinuteOffers, value);
        }

        #endregion

        #region commands

        /// <summary>
        /// Without internet access only an alert appears and the old list stays. IsRefreshing is
        /// reset on both paths so the pull-to-refresh indicator stops, and this load runs without
        /// the progress wrapper.
        /// </summary>
        public AsyncCommand RefreshCommand =>
            _refreshCommand ?? (_refreshCommand = new AsyncCommand(async () =>
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(Master.connectivity_error_message, Master.generic_error_title);
                IsRefreshing = false;
                return;
            }
            await GetLastMinuteOffers();

            IsRefreshing = false;
        }));
        private AsyncCommand _refreshCommand;

        public AsyncCommand NavigateToPurchaseCommand =>
            _navigateToPurchaseCommand ?? (_navigateToPurchaseCommand = new AsyncCommand(async () =>
        {
            await Amp.Forms.Navigation.NavigationHelper.PushModalAsync<CouponBookPurchasePreviewViewModel, bool>(false);
        }));
        private AsyncCommand _navigateToPurchaseCommand;

        #endregion
    }
}
