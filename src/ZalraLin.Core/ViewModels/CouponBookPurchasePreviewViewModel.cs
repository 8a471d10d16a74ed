/*
 * Drives the coupon book offer screen. OnPrepare records whether the user came from registration,
 * OnStart loads the base price, and the promo command reprices with a code, keeping that code only
 * if the server returns a price. Purchase pushes the payment view model with the kept code and, on
 * a successful true result, confirms and closes. Both price loads share GetPrice, which reports
 * offline or failure itself and returns null, so callers just leave their properties unchanged.
 */
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Client.Extensions;
using ZalraLin.Core.Extensions;
using ZalraLin.Localization;

namespace ZalraLin.Core.ViewModels
{
    // The coupon book offer: its price, an optional promo code, then the payment page.
    public class CouponBookPurchasePreviewViewModel : BaseViewModel<bool>
    {
        private bool _cameFromRegister;
        /// <summary>
        /// Empty means no promo code; this is what Purchase passes on until a code is accepted.
        /// </summary>
        private string _promoCode = string.Empty;
        private string _bookPrice;
        private string _bookPriceAfterPromotionalCodeApplied;
        private bool _promotionalCodeHasBeenApplied;
        private AsyncCommand _addPromotionalCodeCommand;
        private AsyncCommand _purchaseCommand;
        private AsyncCommand _cancelCommand;

        public string Title => Master.couponbookpreviewpurchase_header;

        public string Description => Master.couponbookpreviewpurchase_message;

        public string BookPrice
        {
            get => _bookPrice;
            set => SetProperty(ref _bookPrice, value);
        }

        public string BookPriceAfterPromotionalCodeApplied
        {
            get => _bookPriceAfterPromotionalCodeApplied;
            set => SetProperty(ref _bookPriceAfterPromotionalCodeApplied, value);
        }

        public bool PromotionalCodeHasBeenApplied
        {
            get => _promotionalCodeHasBeenApplied;
            set
            {
                // AddPromotionalCodeLabel is computed from this flag, so its change has to be
                // raised here as well.
                SetProperty(ref _promotionalCodeHasBeenApplied, value);
                RaisePropertyChanged(() => AddPromotionalCodeLabel);
            }
        }

        public string AddPromotionalCodeLabel => PromotionalCodeHasBeenApplied
            ? Master.couponbookpreviewpurchase_promo_code_applied
            : Master.couponbookpreviewpurchase_add_promo_code;

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public AsyncCommand AddPromotionalCodeCommand => _addPromotionalCodeCommand ?? (_addPromotionalCodeCommand = new AsyncCommand(AddPromotionalCode));

        public AsyncCommand PurchaseCommand => _purchaseCommand ?? (_purchaseCommand = new AsyncCommand(Purchase));

        public AsyncCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new AsyncCommand(Close));

        public override void OnPrepare(bool parameter)
        {
            _cameFromRegister = parameter;
        }

        public override async Task OnStart()
        {
            var price = await GetPrice(string.Empty, Master.couponbookpreviewpurchase_error_campaignunavailable);
            if (price != null)
            {
                BookPrice = price;
            }
        }

        private async Task AddPromotionalCode()
        {
            var prompt = await UserDialogs.Instance.PromptAsync(Master.couponbookpreviewpurchase_promo_code_description, Master.couponbookpreviewpurchase_promo_code,
                Master.couponbookpreviewpurchase_apply, Master.cancel);
            // Cancelling or a blank entry leaves the current code and prices as they are.
            if (!prompt.Ok || string.IsNullOrWhiteSpace(prompt.Text))
            {
                return;
            }

            var price = await GetPrice(prompt.Text.Trim(), Master.couponbookpreviewpurchase_promo_code_invalid);
            if (price != null)
            {
                // The code is kept trimmed, the same text that was priced: "  SUMMER " is priced
                // and stored as "SUMMER".
                _promoCode = prompt.Text.Trim();
                BookPriceAfterPromotionalCodeApplied = price;
                PromotionalCodeHasBeenApplied = true;
            }
        }

        // The price with that promo code, or null after telling the user why there is none.
        private async Task<string> GetPrice(string promoCode, string error)
        {
            var result = await Client.GetPrice(promoCode).WithProgress();
            // When this returns true, GetPrice stops here without the alert below.
            if (await result.CheckIsNotConnectedAndDisplayError())
            {
                return null;
            }

            if (!result.IsSuccessful || result.Payload == null)
            {
                await UserDialogs.Instance.AlertAsync(error, Master.generic_error_title);
                return null;
            }

            // Two decimals in the current culture: 24.5 shows as 24.50, or as 24,50 under a French
            // culture.
            return result.Payload.Price.ToString("N2", CultureInfo.CurrentCulture);
        }

        private async Task Purchase()
        {
            var result = await NavigationHelper.PushAsync<CouponBookPurchaseViewModel, string, bool>(_promoCode);
            // A failed navigation or a false result keeps the preview open with no message.
            if (!result.Succeeded || !result.Result)
            {
                return;
            }

            await UserDialogs.Instance.AlertAsync(Master.couponbookpreviewpurchase_purchased);
            await Close();
        }

        // From the registration, the user goes on to the signed-in root page; otherwise the modal closes (with the payment page).
        private Task Close() => _cameFromRegister ? App.ChangeRootPageIfNeeded(GuestModeService.IsGuestMode) : NavigationHelper.PopModalAsync();
    }
}
