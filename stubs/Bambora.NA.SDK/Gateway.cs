// Stands in for Bambora.NA.SDK (not served here): card payments, declined unless a test's own call approves them.
using System.Threading;
using System.Threading.Tasks;

namespace Bambora.NA.SDK
{
    /// <summary>
    /// Answers every payment locally, with no call to Bambora: a payment is declined while the
    /// process-wide ApprovePayments switch is off, and otherwise approved with transaction ids
    /// counting up from 10000001 and a card type read only from the number's first digit.
    /// </summary>
    public class Gateway
    {
        private static volatile bool _approvePayments;
        private static long _lastTransactionId = 10000000;

        public Gateway()
        {
            Payments = new PaymentsApi();
        }

        public int MerchantId { get; set; }

        public string PaymentsApiKey { get; set; }

        public string ApiVersion { get; set; }

        public PaymentsApi Payments { get; }

        public static void ApprovePayments(bool approve)
        {
            _approvePayments = approve;
        }

        internal static bool ApprovesPayments => _approvePayments;

        internal static string NextTransactionId() => Interlocked.Increment(ref _lastTransactionId).ToString();
    }

    public class PaymentsApi
    {
        internal PaymentsApi()
        {
        }

        public Task<PaymentResponse> MakePaymentAsync(CardPaymentRequest request)
        {
            if (!Gateway.ApprovesPayments)
            {
                return Task.FromResult(new PaymentResponse { Approved = false, Message = "DECLINE" });
            }

            var number = request.Card?.Number ?? string.Empty;
            return Task.FromResult(new PaymentResponse
            {
                Approved = true,
                TransactionId = Gateway.NextTransactionId(),
                CardType = number.Length == 0 ? null : number[0] switch { '4' => "VI", '5' => "MC", '3' => "AM", _ => null },
                Message = "Approved"
            });
        }
    }

    public class CardPaymentRequest
    {
        public decimal Amount { get; set; }

        public string OrderNumber { get; set; }

        public Card Card { get; set; }
    }

    public class Card
    {
        public string Name { get; set; }

        public string Number { get; set; }

        public string ExpiryMonth { get; set; }

        public string ExpiryYear { get; set; }

        public string Cvd { get; set; }
    }

    public class PaymentResponse
    {
        public bool Approved { get; set; }

        public string TransactionId { get; set; }

        public string CardType { get; set; }

        public string Message { get; set; }
    }
}
