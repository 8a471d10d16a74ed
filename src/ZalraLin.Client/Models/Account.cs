/*
 * Plain result shapes for profile, app version, coupon-book price, payment authorization, order,
 * payment confirmation and payment status, with no logic in any of them. Money uses decimal, and
 * numeric or bool fields read zero or false when absent.
 */
using System;

namespace ZalraLin.Client.Models
{
    public class Profile
    {
        public string EmailAddress { get; set; }
        public string FullName { get; set; }
    }

    public class StoreLatestVersion
    {
        public string LatestVersion { get; set; }
    }

    public class CouponBookPrice
    {
        public decimal Price { get; set; }
    }

    public class PaymentAuthorization
    {
        public Guid AuthorizationId { get; set; }
    }

    public class Order
    {
        public string OrderNumber { get; set; }
        public decimal Total { get; set; }
    }

    public class ConfirmPayment
    {
        public bool HasCouponBook { get; set; }
    }

    public class PaymentStatus
    {
        public string Status { get; set; }
        public bool IsPaid { get; set; }
    }
}
