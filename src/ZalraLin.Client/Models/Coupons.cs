/*
 * Coupon data. Coupon describes an offer, and CouponWithRedeem pairs it with a Redeem record so a
 * list can show both together. DownloadedCoupon links a coupon id to its redeem id. Partner,
 * PartnerCoupon and LastMinuteOffer describe other offers, each with its own dates.
 */
using System;
using System.Collections.Generic;

namespace ZalraLin.Client.Models
{
    public class Coupon
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// An array that is null when absent.
        /// </summary>
        public string[] Restrictions { get; set; }
    }

    public class CouponWithRedeem
    {
        public Coupon Coupon { get; set; }
        public Redeem Redeem { get; set; }
    }

    public class Redeem
    {
        public string Id { get; set; }
        public string CouponId { get; set; }
        public string UserEmail { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// These three are nullable, so an unset download date, redeem date or season stays null
        /// rather than becoming DateTime.MinValue or zero.
        /// </summary>
        public DateTime? DownloadedDate { get; set; }
        public DateTime? RedeemDate { get; set; }
        public int? Season { get; set; }
    }

    public class DownloadedCoupon
    {
        public string CouponId { get; set; }
        public string RedeemCouponId { get; set; }
    }

    public class CouponType
    {
        public string Id { get; set; }
    }

    public class CouponGuide
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class Partner
    {
        public string CompanyName { get; set; }
        public string CompanyLogoUrl { get; set; }
        public List<PartnerCoupon> Coupons { get; set; }
    }

    public class PartnerCoupon
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string Code { get; set; }
        public string BarcodeImage { get; set; }
        /// <summary>
        /// Neither date is nullable, so an absent value reads as DateTime.MinValue.
        /// LastMinuteOffer.EndDate behaves the same way.
        /// </summary>
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsAuthenticated { get; set; }
        public bool HasCouponBook { get; set; }
    }

    public class LastMinuteOffer
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string CampingName { get; set; }
        public string CampingCity { get; set; }
        public string ImageUrl { get; set; }
        public DateTime EndDate { get; set; }
    }
}
