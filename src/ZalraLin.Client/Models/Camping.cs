/*
 * BaseCamping holds the id, name, city and text coordinates that Camping and CampingCoupons share.
 * Camping adds list-cell fields, and CampingCoupons adds coupons with their redeem state.
 * CouponResponse pages through campings with HasMoreResults.
 */
using System.Collections.Generic;

namespace ZalraLin.Client.Models
{
    public class BaseCamping
    {
        public string ApiId { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }

    public class Camping : BaseCamping
    {
        public string ImagePath { get; set; }
        public int CouponsCount { get; set; }
    }

    public class CampingCoupons : BaseCamping
    {
        public List<CouponWithRedeem> Coupons { get; set; }
    }

    public class CouponResponse
    {
        public List<Camping> Campings { get; set; }
        public bool HasMoreResults { get; set; }
    }
}
