// Stands in for the ZalraLin backend (not to be had): campaign, coupon book, coupons and redeems, partners, offers, payments.
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using ZalraLin.Client.Models;
using ZalraLin.Client.Models.Requests;

namespace ZalraLin.Api
{
    public sealed partial class ApiServer
    {
        private static bool OwnsBook(Call c, Account user) => user != null && user.BookSeason == c.Data.Season;

        private void MapCoupons()
        {
            Map("GET", "GoCampingCampaign/GetCurrentCampaign", c => Json(c.Data.Campaign));
            Map("GET", "GoCampingCoupon/GetCouponUserGuide", c => Json(c.Data.Guide));
            Map("GET", "GoCampingCoupon/HasCouponBook", c => Status(OwnsBook(c, c.User) ? 200 : 204));

            Map("GET", "GoCampingCoupon/GetCouponsByCamper", c =>
            {
                var user = c.User;
                if (user == null)
                {
                    return Status(401);
                }
                bool Downloaded(Coupon k) => user.Redeems.Any(r => r.CouponId == k.Id);
                return Json(c.Data.Campgrounds.Where(g => g.Coupons.Any(Downloaded)).Select(g => CouponsOf(c, g, g.Coupons.Where(Downloaded), user)).ToList());
            });

            Map("POST", "GoCampingCoupon/DownloadCoupons", c =>
            {
                var user = c.User;
                if (!OwnsBook(c, user))
                {
                    return Status(user == null ? 401 : 403);
                }
                var ids = (c.Read<DownloadCouponRequest>()?.CouponIds ?? new string[0]).Distinct().ToList();
                if (ids.Count == 0 || ids.Any(id => !c.Data.Campgrounds.Any(g => g.Coupons.Any(k => k.Id == id))))
                {
                    return Status(404);
                }
                return Json(ids.Select(id =>
                {
                    var redeem = user.Redeems.FirstOrDefault(r => r.CouponId == id);
                    if (redeem == null)
                    {
                        redeem = new Redeem { Id = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(), CouponId = id, UserEmail = user.Email, FullName = user.FullName, DownloadedDate = DateTime.Now, Season = c.Data.Season };
                        user.Redeems.Add(redeem);
                    }
                    return new DownloadedCoupon { CouponId = id, RedeemCouponId = redeem.Id };
                }).ToList());
            });

            Map("GET", "GoCampingCoupon/GetNonAuthenticatedPartnerCoupons", c => Partners(c, null));
            Map("GET", "GoCampingCoupon/GetAuthenticatedPartnerCoupons", c => c.User is { } user ? Partners(c, user) : Status(401));

            Map("GET", "GoCampingOffer/GetLastMinuteOffers", c =>
            {
                if (c.User == null)
                {
                    return Status(401);
                }
                var offers = Clone(c.Data.Offers);
                offers.ForEach(o => o.ImageUrl = c.BaseUrl + o.ImageUrl);
                return Json(offers);
            });

            MapPayments();
        }

        // Barcodes and codes are revealed to book owners only.
        private static IResult Partners(Call c, Account user)
        {
            var owner = OwnsBook(c, user);
            var partners = Clone(c.Data.Partners);
            foreach (var coupon in partners.SelectMany(p => p.Coupons))
            {
                coupon.IsAuthenticated = user != null;
                coupon.HasCouponBook = owner;
                coupon.BarcodeImage = owner ? Convert.ToBase64String(Png.Barcode(coupon.Code)) : null;
                coupon.Code = owner ? coupon.Code : null;
            }
            return Json(partners);
        }

        private void MapPayments()
        {
            Map("GET", "GoCampingPayment/GetPrice", c =>
                c.Data.PriceFor(c.Query("promoCode")) is decimal price ? Json(new CouponBookPrice { Price = price }) : Status(404));

            Map("GET", "GoCampingPayment/GetPaymentAuthorization", c =>
            {
                var user = c.User;
                if (user == null)
                {
                    return Status(401);
                }
                var payment = new Payment { Id = Guid.NewGuid(), AccountId = user.Id, Status = "Authorized" };
                c.Data.Payments.Add(payment);
                return Json(new PaymentAuthorization { AuthorizationId = payment.Id });
            });

            Map("POST", "GoCampingPayment/CreateOrder", c =>
            {
                if (c.User == null)
                {
                    return Status(401);
                }
                var body = c.Read<PaymentBody>();
                var payment = PaymentOf(c, body?.AuthorizationId);
                var total = c.Data.PriceFor(body?.PromoCode);
                if (payment == null || total == null || payment.Status == "Paid")
                {
                    return Status(payment == null ? 404 : 400);
                }
                payment.PromoCode = body.PromoCode;
                payment.Total = total.Value;
                payment.OrderNumber ??= $"ZL{c.Data.Season}-{c.Data.Payments.IndexOf(payment) + 1:D5}";
                payment.Status = "Ordered";
                return Json(new Order { OrderNumber = payment.OrderNumber, Total = payment.Total });
            });

            // The account owns the book only after a successful charge reported with its transaction number.
            Map("POST", "GoCampingPayment/ConfirmPayment", c =>
            {
                if (c.User == null)
                {
                    return Status(401);
                }
                var body = c.Read<PaymentBody>();
                var payment = PaymentOf(c, body?.AuthorizationId);
                if (payment?.OrderNumber == null)
                {
                    return Status(payment == null ? 404 : 409);
                }
                var paid = body.IsSuccess && !string.IsNullOrWhiteSpace(body.TransactionNumber);
                payment.TransactionNumber = body.TransactionNumber;
                payment.CardBrand = body.CardBrand;
                payment.Status = paid ? "Paid" : payment.Status == "Paid" ? "Paid" : "Declined";
                var user = c.User;
                if (paid)
                {
                    user.BookSeason = c.Data.Season;
                }
                return Json(new ConfirmPayment { HasCouponBook = OwnsBook(c, user) });
            });

            Map("GET", "GoCampingPayment/GetPaymentStatus", c =>
                PaymentOf(c, c.Query("authorizationId")) is { } payment
                    ? Json(new PaymentStatus { Status = payment.Status, IsPaid = payment.Status == "Paid" })
                    : Status(404));
        }

        // A payment of the signed-in user.
        private static Payment PaymentOf(Call c, string authorizationId)
        {
            var user = c.User;
            return Guid.TryParse(authorizationId, out var id) ? c.Data.Payments.FirstOrDefault(p => p.Id == id && p.AccountId == user?.Id) : null;
        }

        private sealed class PaymentBody
        {
            public string AuthorizationId { get; set; }
            public string PromoCode { get; set; }
            public string TransactionNumber { get; set; }
            public string CardBrand { get; set; }
            public bool IsSuccess { get; set; }
        }
    }
}
