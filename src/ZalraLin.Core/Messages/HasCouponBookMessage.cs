/*
 * Immutable message telling whether the user has a coupon book; the value is fixed at
 * construction.
 */
namespace ZalraLin.Core.Messages
{
    public class HasCouponBookMessage
    {
        public HasCouponBookMessage(bool hasCouponBook)
        {
            HasCouponBook = hasCouponBook;
        }

        public bool HasCouponBook { get; }
    }
}
