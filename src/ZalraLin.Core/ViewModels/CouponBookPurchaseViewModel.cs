/*
 * Drives the card payment form for a coupon book. OnPrepare takes the promo code, OnStart shows
 * the total, and each field setter re-evaluates whether Purchase may run, which needs all four
 * validators to pass. Purchase asks the server for an authorization, creates an order with it,
 * charges the card through the Bambora gateway for the order total, then reports the gateway
 * outcome to the server. Only if all of this succeeds does it broadcast HasCouponBookMessage and
 * set the result to true; otherwise it alerts and the page stays open.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using Bambora.NA.SDK;
using Xamarin.Forms;
using ZalraLin.Client.Extensions;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.Messages;
using ZalraLin.Localization;

namespace ZalraLin.Core.ViewModels
{
    // The card form: authorization, order, card payment, confirmation; the result tells the preview whether the book was bought.
    public class CouponBookPurchaseViewModel : BaseViewModel<string, bool>
    {
        /// <summary>
        /// Month 01 to 12, an optional slash, then two year digits: "07/26" and "0726" match,
        /// "7/26" does not.
        /// </summary>
        private static readonly Regex ExpiryDateRegex = new Regex(@"^(0[1-9]|1[0-2])/?(\d{2})$");

        private string _promoCode = string.Empty;
        private string _total;
        private string _name;
        private string _cardNumber;
        private string _expiryDate;
        private string _cvv;
        private AsyncCommand _purchaseCommand;
        private AsyncCommand _cancelCommand;

        public string Total
        {
            get => _total;
            set => SetProperty(ref _total, value);
        }

        public string Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value);
                // Each field change re-queries the command's can-execute, so the buy button
                // follows validation as the user types.
                PurchaseCommand.RaiseCanExecuteChanged();
            }
        }

        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                SetProperty(ref _cardNumber, value);
                PurchaseCommand.RaiseCanExecuteChanged();
            }
        }

        public string ExpiryDate
        {
            get => _expiryDate;
            set
            {
                SetProperty(ref _expiryDate, value);
                PurchaseCommand.RaiseCanExecuteChanged();
            }
        }

        public string Cvv
        {
            get => _cvv;
            set
            {
                SetProperty(ref _cvv, value);
                PurchaseCommand.RaiseCanExecuteChanged();
            }
        }

        public Func<bool> ValidateName => () => !string.IsNullOrWhiteSpace(Name);

        /// <summary>
        /// Spaces are stripped first, so "4111 1111 1111 1111" counts as 16 digits and passes.
        /// </summary>
        public Func<bool> ValidateCardNumber => () => Regex.IsMatch(CardDigits, @"^\d{13,19}$");

        // MM/YY, this month or later.
        public Func<bool> ValidateExpiryDate => () =>
        {
            var match = ExpiryDateRegex.Match(ExpiryDate ?? string.Empty);
            // A card stays valid through the end of its month: for 07/26 the first of August 2026
            // must still be after today.
            return match.Success && new DateTime(2000 + int.Parse(match.Groups[2].Value), int.Parse(match.Groups[1].Value), 1).AddMonths(1) > DateTime.Today;
        };

        public Func<bool> ValidateCvv => () => Regex.IsMatch(Cvv ?? string.Empty, @"^\d{3,4}$");

        public AsyncCommand PurchaseCommand => _purchaseCommand ?? (_purchaseCommand = new AsyncCommand(Purchase,
            () => ValidateName() && ValidateCardNumber() && ValidateExpiryDate() && ValidateCvv()));

        public AsyncCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new AsyncCommand(() => NavigationHelper.PopAsync()));

        /// <summary>
        /// The same space-free digits are both validated and sent to the gateway.
        /// </summary>
        private string CardDigits => (CardNumber ?? string.Empty).Replace(" ", string.Empty);

        public override void OnPrepare(string parameter)
        {
            _promoCode = parameter ?? string.Empty;
        }

        public override async Task OnStart()
        {
            var price = await Client.GetPrice(_promoCode).WithProgress();
            // A failed price load leaves Total empty and shows no alert.
            if (price.IsSuccessful && price.Payload != null)
            {
                Total = price.Payload.Price.ToString("N2", CultureInfo.CurrentCulture);
            }
        }

        private async Task Purchase()
        {
            if (!await Pay().WithProgress())
            {
                await UserDialogs.Instance.AlertAsync(Master.couponbookpurchase_error_confirm, Master.couponbook_no_purchased);
                return;
            }

            MessagingCenter.Send(this, "HasCouponBookMessage", new HasCouponBookMessage(true));
            SetResult(true);
        }

        // True once the gateway approved the card and the server confirmed the coupon book.
        private async Task<bool> Pay()
        {
            var authorization = await Client.GetPaymentAuthorization();
            if (!authorization.IsSuccessful || authorization.Payload == null)
            {
                return false;
            }

            var authorizationId = authorization.Payload.AuthorizationId.ToString();
            var order = await Client.CreateOrder(authorizationId, _promoCode);
            if (!order.IsSuccessful || order.Payload == null)
            {
                return false;
            }

            // Total is replaced by the order's own total, which is what the card is charged.
            Total = order.Payload.Total.ToString("N2", CultureInfo.CurrentCulture);
            // Purchase only runs after ValidateExpiryDate passed, so this match succeeds and its
            // groups hold the month and two-digit year.
            var expiry = ExpiryDateRegex.Match(ExpiryDate);
            var payment = await new Gateway().Payments.MakePaymentAsync(new CardPaymentRequest
            {
                Amount = order.Payload.Total,
                OrderNumber = order.Payload.OrderNumber,
                Card = new Card { Name = Name, Number = CardDigits, ExpiryMonth = expiry.Groups[1].Value, ExpiryYear = expiry.Groups[2].Value, Cvd = Cvv }
            });

            // The confirmation is sent even for a declined card, carrying the gateway's Approved
            // flag.
            var confirmation = await Client.ConfirmPayment(authorizationId, payment.TransactionId, payment.CardType, payment.Approved);
            // Success needs all three: card approved, confirmation call successful, and the server
            // reporting the book as owned.
            return payment.Approved && confirmation.IsSuccessful && confirmation.Payload?.HasCouponBook == true;
        }
    }
}
