/*
 * Drives a campsite detail screen: it takes a campsite id from OnPrepare, fetches the campsite
 * when the screen starts and fetches it again whenever a coupon book purchase message arrives. The
 * fetched CampingCard is the shared state: DisplayCampingAndCoupons stores it, then
 * SetGeneralInformation and SetRates turn its parts into bindable display strings, flags and item
 * lists. Price setters raise change notifications for their matching Show flags, and the gallery
 * setters refresh the position label. Lazily created commands read the same CampingCard to open
 * maps, the browser, email and the phone dialer, or to navigate depending on the inherited
 * CouponMode.
 */
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Client.Extensions;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.Messages;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalraLin.Core.ViewModels
{
    public class CampingCardViewModel : BaseViewModel<string>
    {
        /// <summary>
        /// Both subscriptions use the same message name but different sender types, so a purchase
        /// from either purchase screen triggers a reload; OnDestroy must remove both, or this
        /// instance stays registered with MessagingCenter.
        /// </summary>
        public CampingCardViewModel()
        {
            /* Update UI Mode when an account buys a couponbook */
            MessagingCenter.Subscribe<CouponBookPurchaseViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage",
                async (sender, message) => await OnHasCouponbookChanged()
            );

            /* Update UI Mode when an account buys a couponbook form the preview */
            MessagingCenter.Subscribe<CouponBookPurchasePreviewViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage",
                async (sender, message) => await OnHasCouponbookChanged()
            );
        }

        private CampingCard _campingCard;
        private int _galleryPosition;
        private string _campingAddressLine2;
        private string _openingDate;
        private string _closingDate;
        private List<string> _coupons;
        private string _nightlyPriceMin;
        private string _nightlyPriceMax;
        private string _weeklyPriceMin;
        private string _weeklyPriceMax;
        private string _monthlyPriceMin;
        private string _monthlyPriceMax;
        private string _seasonPriceMin;
        private string _seasonPriceMax;
        private string _nightlyPriceMinReadyToCamp;
        private string _nightlyPriceMaxReadyToCamp;
        private string _priceForAdultsAndChildren;
        private string _priceNote;
        private bool _hasAnyRate;
        private bool _hasReadyToCampSite;
        private List<ServiceItemViewModel> _services;
        private List<ActivityItemViewModel> _activities;
        private AsyncCommand _openGPSCommand;
        private AsyncCommand _callCommand;
        private AsyncCommand _headerActionCommand;
        private AsyncCommand _onCouponsClickCommand;
        private AsyncCommand _openUrlCommand;
        private AsyncCommand _openCampsiteMapCommand;
        private AsyncCommand _openEmailCommand;

        /// <summary>
        /// Starts as an empty list so GalleryIndex can read Gallery.Count before any campsite is
        /// loaded.
        /// </summary>
        private List<string> _gallery = new List<string>();
        /// <summary>
        /// Empty until OnPrepare stores the navigation parameter; DisplayCampingAndCoupons sends
        /// whatever value is here as the campsite id.
        /// </summary>
        private string _campingId = string.Empty;

        /// <summary>
        /// Unsubscribes with exactly the sender types and message name used in the constructor, so
        /// each Unsubscribe call matches one Subscribe call.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            /* Clean up subscription */
            MessagingCenter.Unsubscribe<CouponBookPurchaseViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage");
            MessagingCenter.Unsubscribe<CouponBookPurchasePreviewViewModel, HasCouponBookMessage>(this, "HasCouponBookMessage");
        }

        /// <summary>
        /// Runs without WithProgress, unlike OnStart, so a reload after a purchase shows no
        /// progress indicator; the user mode is awaited to completion before the campsite is
        /// fetched again.
        /// </summary>
        private async Task OnHasCouponbookChanged()
        {
            await CalculateUserMode(GuestModeService.IsGuestMode);
            await DisplayCampingAndCoupons();
        }

        public override void OnPrepare(string parameter)
        {
            _campingId = parameter;
        }

        public override async Task OnStart()
        {
            // The user mode is computed before the fetch, and the fetch itself also passes the
            // current guest state to the client.
            await CalculateUserMode(GuestModeService.IsGuestMode);
            await DisplayCampingAndCoupons().WithProgress();
        }

        public CampingCard CampingCard
        {
            get => _campingCard;
            set => SetProperty(ref _campingCard, value);
        }

        /// <summary>
        /// Setting the gallery also raises ScreenWidth and GalleryIndex, because the label's total
        /// count depends on the list.
        /// </summary>
        public List<string> Gallery
        {
            get => _gallery;
            set
            {
                SetProperty(ref _gallery, value);
                RaisePropertyChanged(() => ScreenWidth);
                RaisePropertyChanged(() => GalleryIndex);
            }
        }

        /// <summary>
        /// Each position change raises GalleryIndex so the label follows the visible image.
        /// </summary>
        public int GalleryPosition
        {
            get => _galleryPosition;
            set
            {
                SetProperty(ref _galleryPosition, value);
                RaisePropertyChanged(() => GalleryIndex);
            }
        }

        /// <summary>
        /// The position is zero-based, so one is added: position 0 in a five-image gallery passes 1
        /// and 5 to the localized format.
        /// </summary>
        public string GalleryIndex => string.Format(Master.camping_gallery_index, GalleryPosition + 1, Gallery.Count);

        public string CampingAddressLine2
        {
            get => _campingAddressLine2;
            set => SetProperty(ref _campingAddressLine2, value);
        }

        public string OpeningDate
        {
            get => _openingDate;
            set => SetProperty(ref _openingDate, value);
        }

        public string ClosingDate
        {
            get => _closingDate;
            set => SetProperty(ref _closingDate, value);
        }

        public List<string> Coupons
        {
            get => _coupons;
            set => SetProperty(ref _coupons, value);
        }

        public string NightlyPriceMin
        {
            get => _nightlyPriceMin;
            set
            {
                SetProperty(ref _nightlyPriceMin, value);
                RaisePropertyChanged(() => ShowNightlyPrice);
            }
        }

        public string NightlyPriceMax
        {
            get => _nightlyPriceMax;
            set
            {
                SetProperty(ref _nightlyPriceMax, value);
                RaisePropertyChanged(() => ShowNightlyPrice);
            }
        }

        /// <summary>
        /// True when either bound is non-empty: a null minimum with a non-empty maximum still shows
        /// the nightly row. The weekly, monthly, season and ready-to-camp flags below use the same
        /// rule.
        /// </summary>
        public bool ShowNightlyPrice => !string.IsNullOrEmpty(NightlyPriceMin) || !string.IsNullOrEmpty(NightlyPriceMax);

        public string WeeklyPriceMin
        {
            get => _weeklyPriceMin;
            set
            {
                SetProperty(ref _weeklyPriceMin, value);
                RaisePropertyChanged(() => ShowWeeklyPrice);
            }
        }

        public string WeeklyPriceMax
        {
            get => _weeklyPriceMax;
            set
            {
                SetProperty(ref _weeklyPriceMax, value);
                RaisePropertyChanged(() => ShowWeeklyPrice);
            }
        }

        public bool ShowWeeklyPrice => !string.IsNullOrEmpty(WeeklyPriceMin) || !string.IsNullOrEmpty(WeeklyPriceMax);

        public string MonthlyPriceMin
        {
            get => _monthlyPriceMin;
            set
            {
                SetProperty(ref _monthlyPriceMin, value);
                RaisePropertyChanged(() => ShowMonthlyPrice);
            }
        }

        public string MonthlyPriceMax
        {
            get => _monthlyPriceMax;
            set
            {
                SetProperty(ref _monthlyPriceMax, value);
                RaisePropertyChanged(() => ShowMonthlyPrice);
            }
        }

        public bool ShowMonthlyPrice => !string.IsNullOrEmpty(MonthlyPriceMin) || !string.IsNullOrEmpty(MonthlyPriceMax);

        public string SeasonPriceMin
        {
            get => _seasonPriceMin;
            set
            {
                SetProperty(ref _seasonPriceMin, value);
                RaisePropertyChanged(() => ShowSeasonPrice);
            }
        }

        public string SeasonPriceMax
        {
            get => _seasonPriceMax;
            set
            {
                SetProperty(ref _seasonPriceMax, value);
                RaisePropertyChanged(() => ShowSeasonPrice);
            }
        }

        public bool ShowSeasonPrice => !string.IsNullOrEmpty(SeasonPriceMin) || !string.IsNullOrEmpty(SeasonPriceMax);

        public string NightlyPriceMinReadyToCamp
        {
            get => _nightlyPriceMinReadyToCamp;
            set
            {
                SetProperty(ref _nightlyPriceMinReadyToCamp, value);
                RaisePropertyChanged(() => ShowNightlyReadyToCampPrice);
            }
        }

        public string NightlyPriceMaxReadyToCamp
        {
            get => _nightlyPriceMaxReadyToCamp;
            set
            {
                SetProperty(ref _nightlyPriceMaxReadyToCamp, value);
                RaisePropertyChanged(() => ShowNightlyReadyToCampPrice);
            }
        }

        public bool ShowNightlyReadyToCampPrice => !string.IsNullOrEmpty(NightlyPriceMinReadyToCamp) || !string.IsNullOrEmpty(NightlyPriceMaxReadyToCamp);

        public string PriceForAdultsAndChildren
        {
            get => _priceForAdultsAndChildren;
            set => SetProperty(ref _priceForAdultsAndChildren, value);
        }

        public string PriceNote
        {
            get => _priceNote;
            set => SetProperty(ref _priceNote, value);
        }

        public bool HasAnyRate
        {
            get => _hasAnyRate;
            set => SetProperty(ref _hasAnyRate, value);
        }

        public bool HasReadyToCampSite
        {
            get => _hasReadyToCampSite;
            set => SetProperty(ref _hasReadyToCampSite, value);
        }

        public List<ServiceItemViewModel> Services
        {
            get => _services;
            set => SetProperty(ref _services, value);
        }

        public List<ActivityItemViewModel> Activities
        {
            get => _activities;
            set => SetProperty(ref _activities, value);
        }

        /// <summary>
        /// Converts physical pixels to device-independent units: a display 1080 pixels wide at
        /// density 3 gives 360.
        /// </summary>
        public double ScreenWidth
        {
            get => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        }

        /// <summary>
        /// Precondition: CampingCard must already be loaded, because the coordinates and the pin
        /// name are read from it when the command runs.
        /// </summary>
        public AsyncCommand OpenGPSCommand
        {
            get
            {
                return _openGPSCommand ?? (_openGPSCommand = new AsyncCommand(async _ =>
                    {
                        await Map.OpenAsync(new Location(CampingCard.GeneralInformationsModel.Latitude, CampingCard.GeneralInformationsModel.Longitude), new MapLaunchOptions
                        {
                            Name = CampingCard.GeneralInformationsModel.CampingName
                        });
                    }
                ));
            }
        }

        public AsyncCommand CallCommand
        {
            get
            {
                // The command takes the phone number as its parameter and dials only after the
                // user accepts the confirmation; the dialog has no title and uses the call text as
                // its accept button.
                return _callCommand ?? (_callCommand = new AsyncCommand<string>(async (phoneNumber) =>
                    {
                        var shouldCall = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync($"{Master.camping_call} {phoneNumber}", null, Master.camping_call);

                        if (!shouldCall)
                        {
                            return;
                        }

                        await MakePhoneCall(phoneNumber);
                    }
                ));
            }
        }

        /// <summary>
        /// Any mode other than Buy sends the user to the login modal; only Buy opens the purchase
        /// preview.
        /// </summary>
        public AsyncCommand HeaderActionCommand
        {
            get
            {
                return _headerActionCommand ?? (_headerActionCommand = new AsyncCommand(async () =>
                    {
                        if (CouponMode != CouponMode.Buy)
                        {
                            await NavigationHelper.PushModalAsync<LoginViewModel>();
                            return;
                        }

                        await NavigationHelper.PushModalAsync<CouponBookPurchasePreviewViewModel>();
                    }
                ));
            }
        }

        /// <summary>
        /// Does nothing outside Download mode; otherwise it opens the coupon list with a tuple of
        /// the coupons and the campsite coupon data passed as a BaseCamping.
        /// </summary>
        public AsyncCommand OnCouponsClickCommand
        {
            get
            {
                return _onCouponsClickCommand ?? (_onCouponsClickCommand = new AsyncCommand(async () =>
                    {
                        if (CouponMode != CouponMode.Download)
                            return;

                        await NavigationHelper.PushAsync<CouponsViewModel, (List<CouponWithRedeem>, BaseCamping)>((CampingCard.CampingCoupons.Coupons, CampingCard.CampingCoupons));
                    }
                ));
            }
        }

        public AsyncCommand OpenUrlCommand
        {
            get
            {
                // The scheme is always added in front, so the bound value must be a host and path
                // without a scheme.
                return _openUrlCommand ?? (_openUrlCommand = new AsyncCommand<string>(async (url) =>
                    {
                        await Browser.OpenAsync("https://" + url);
                    }
                ));
            }
        }

        public AsyncCommand OpenCampsiteMapCommand
        {
            get
            {
                // Opens the sites map address from the loaded CampingCard exactly as stored, with
                // nothing added.
                return _openCampsiteMapCommand ?? (_openCampsiteMapCommand = new AsyncCommand(async () =>
                    {
                        await Browser.OpenAsync(CampingCard.Sites.SitesMapUrl);
                    }
                ));
            }
        }

        public AsyncCommand OpenEmailCommand
        {
            get
            {
                return _openEmailCommand ?? (_openEmailCommand = new AsyncCommand<string>(async (email) =>
                    {
                        await SendEmail(email);
                    }
                ));
            }
        }

        /// <summary>
        /// The second argument is true only for a signed-in user. The connectivity check comes
        /// first and shows its own error; any other failure shows the generic alert, and in both
        /// cases the existing display values stay as they were.
        /// </summary>
        private async Task DisplayCampingAndCoupons()
        {
            var result = await Client.GetCampingDetails(_campingId, !GuestModeService.IsGuestMode);

            if (await result.CheckIsNotConnectedAndDisplayError())
                return;

            if (!result.IsSuccessful)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title);
                return;
            }

            // CampingCard is assigned before the helpers run because SetGeneralInformation and
            // SetRates read everything from this property.
            CampingCard = result.Payload;

            SetGeneralInformation();
            SetRates();

            // True when at least one of the nine ready-to-camp site counts is non-zero; a campsite
            // with every count at zero hides the ready-to-camp section.
            HasReadyToCampSite = CampingCard.Sites.NbReadyToCampCabin != 0 || CampingCard.Sites.NbReadyToCampCaravan != 0 ||
                                 CampingCard.Sites.NbReadyToCampCaravanTent != 0 || CampingCard.Sites.NbReadyToCampChalet != 0 ||
                                 CampingCard.Sites.NbReadyToCampIgloo != 0 || CampingCard.Sites.NbReadyToCampTent != 0 ||
                                 CampingCard.Sites.NbReadyToCampTipi != 0 || CampingCard.Sites.NbReadyToCampTreeLodging != 0 ||
                                 CampingCard.Sites.NbReadyToCampYurt != 0;

            // Each service and activity model is wrapped in its own item view model so the lists
            // can be bound directly.
            Services = CampingCard.Services.Select(service => new ServiceItemViewModel(service)).ToList();
            Activities = CampingCard.Activities.Select(activity => new ActivityItemViewModel(activity)).ToList();
        }

        private void SetGeneralInformation()
        {
            // A null image Url stays null through the null-conditional call, so the entry remains
            // in the list and still counts toward the gallery total.
            Gallery = CampingCard.GeneralInformationsModel.Gallery.Select(image => image.Url?.GetUrlWithBaseAddress()).ToList();

            // Combines city and postal code into the second address line, separated by a comma and
            // a space.
            CampingAddressLine2 = $"{CampingCard.GeneralInformationsModel.City}, {CampingCard.GeneralInformationsModel.PostalCode}";

            // The "m" standard format gives the culture's month-and-day pattern with no year, so
            // the year is formatted separately and added after a space.
            OpeningDate = $"{Master.camping_opening_date}: {CampingCard.GeneralInformationsModel.OpeningDate.ToString("m")} {CampingCard.GeneralInformationsModel.OpeningDate.ToString("yyyy")}";
            ClosingDate = $"{Master.camping_closing_date}: {CampingCard.GeneralInformationsModel.ClosingDate.ToString("m")} {CampingCard.GeneralInformationsModel.ClosingDate.ToString("yyyy")}";

            // Only the coupon names are kept for display; the full coupon objects stay in
            // CampingCard for OnCouponsClickCommand.
            Coupons = CampingCard.CampingCoupons.Coupons.Select(coupon => coupon.Coupon.Name).ToList();
        }

        private void SetRates()
        {
            // Each rate goes through GetCampingRate, and the setters raise the matching Show flags
            // as each bound is filled.
            NightlyPriceMin = CampingCard.Pricing.NightlyPriceMin.GetCampingRate();
            NightlyPriceMax = CampingCard.Pricing.NightlyPriceMax.GetCampingRate();
            WeeklyPriceMin = CampingCard.Pricing.WeeklyPriceMin.GetCampingRate();
            WeeklyPriceMax = CampingCard.Pricing.WeeklyPriceMax.GetCampingRate();
            MonthlyPriceMin = CampingCard.Pricing.MonthlyPriceMin.GetCampingRate();
            MonthlyPriceMax = CampingCard.Pricing.MonthlyPriceMax.GetCampingRate();
            SeasonPriceMin = CampingCard.Pricing.SeasonPriceMin.GetCampingRate();
            SeasonPriceMax = CampingCard.Pricing.SeasonPriceMax.GetCampingRate();
            NightlyPriceMinReadyToCamp = CampingCard.Pricing.NightlyPriceMinReadyToCamp.GetCampingRate();
            NightlyPriceMaxReadyToCamp = CampingCard.Pricing.NightlyPriceMaxReadyToCamp.GetCampingRate();
            // A quantity of zero or one takes the singular word: 2 adults and 0 children give the
            // plural adult word and the singular child word.
            PriceForAdultsAndChildren = string.Format(Master.camping_rate_for, CampingCard.Pricing.PriceAdultsQty, CampingCard.Pricing.PriceAdultsQty <= 1 ? Master.camping_adult : Master.camping_adults, CampingCard.Pricing.PriceChildrenQty, CampingCard.Pricing.PriceChildrenQty <= 1 ? Master.camping_child : Master.camping_children);
            PriceNote = CampingCard.Pricing.PriceNote;
            // HasAnyRate is copied from the pricing model rather than derived from the formatted
            // strings above.
            HasAnyRate = CampingCard.Pricing.HasAnyRate;
        }

        private async Task SendEmail(string email)
        {
            try
            {
                // The message has a single recipient and no subject or body, so the user writes
                // the rest in the mail composer.
                var message = new EmailMessage
                {
                    To = new List<string> { email }
                };

                // The FeatureNotSupportedException catch comes before the general one so that a
                // device without email support is logged with its own message; both paths show the
                // same generic alert with no title.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException featureException)
            {
                // Email is not supported
                Logger.Error(featureException, "Email is not supported on this device");
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Master.generic_error_message);
            }
            catch (Exception exception)
            {
                // Some other exception occurred
                Logger.Error(exception, $"Error trying to open email with recipient: [{email}]");
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Master.generic_error_message);
            }
        }

        private async Task MakePhoneCall(string phoneNumber)
        {
            try
            {
                // PhoneDialer.Open is synchronous; this method is async only so the catch blocks
                // can await the alert.
                PhoneDialer.Open(phoneNumber);
            }
            catch (ArgumentNullException argumentException)
            {
                // Xamarin.Essentials throws this when the number is null or white space; the catch
                // is placed before the general Exception catch so it is logged separately.
                Logger.Error(argumentException, "Phone number was null or white space.");
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Master.generic_error_message);
            }
            catch (FeatureNotSupportedException featureException)
            {
                // phone dialer is not supported
                Logger.Error(featureException, "Phone Dialer is not supported on this device.");
                // Reached when the device cannot place calls; the user sees the generic message
                // rather than a missing dialer.
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Master.generic_error_message);
            }
            catch (Exception exception)
            {
                // Some other exception occurred
                Logger.Error(exception, $"Error trying to call phone number: [{phoneNumber}]");
                // Catches everything else, logs the number that failed and shows the same generic
                // alert as the specific cases.
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Master.generic_error_message);
            }
        }
    }
}
