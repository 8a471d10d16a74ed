/*
 * Shapes for one camping's detail card. CampingCard groups general information, pricing, site
 * counts, services, activities and the camping's coupons, and each part is a plain data class with
 * no logic. Unlike BaseCamping, GeneralInformations holds its coordinates as doubles and its dates
 * as DateTime. Sites pairs most of its counts and flags with a same-named string in
 * SitesTranslations, so a view can show a label next to each value.
 */
using System;
using System.Collections.Generic;

namespace ZalraLin.Client.Models
{
    public class CampingCard
    {
        /// <summary>
        /// The property name differs from its type name, so bindings and any name-based mapping
        /// must use GeneralInformationsModel.
        /// </summary>
        public GeneralInformations GeneralInformationsModel { get; set; }
        public Pricing Pricing { get; set; }
        public Sites Sites { get; set; }
        public List<Service> Services { get; set; }
        public List<CampingActivity> Activities { get; set; }
        /// <summary>
        /// Reuses the list-level CampingCoupons type, so each coupon arrives together with its
        /// Redeem record.
        /// </summary>
        public CampingCoupons CampingCoupons { get; set; }
    }

    public class GeneralInformations
    {
        public string CampingName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Rating { get; set; }
        public string Phone { get; set; }
        public string TollFreePhone { get; set; }
        public string OffSeasonPhone { get; set; }
        public string Fax { get; set; }
        public string Website { get; set; }
        public string Email { get; set; }
        public string Facebook { get; set; }
        /// <summary>
        /// Neither date is nullable, so an absent value reads as DateTime.MinValue. OpenedYearRound
        /// is a separate flag and is not derived from these dates.
        /// </summary>
        public DateTime OpeningDate { get; set; }
        public DateTime ClosingDate { get; set; }
        public bool OpenedYearRound { get; set; }
        /// <summary>
        /// Null when not supplied. Each entry carries only a Url.
        /// </summary>
        public List<GalleryImage> Gallery { get; set; }
    }

    public class GalleryImage
    {
        public string Url { get; set; }
    }

    /// <summary>
    /// Each rate is a Min/Max pair of doubles, for example NightlyPriceMin 30 and NightlyPriceMax
    /// 45. HasAnyRate is stored as its own value and is not computed from the pairs.
    /// </summary>
    public class Pricing
    {
        public double NightlyPriceMin { get; set; }
        public double NightlyPriceMax { get; set; }
        public double WeeklyPriceMin { get; set; }
        public double WeeklyPriceMax { get; set; }
        public double MonthlyPriceMin { get; set; }
        public double MonthlyPriceMax { get; set; }
        public double SeasonPriceMin { get; set; }
        public double SeasonPriceMax { get; set; }
        public double NightlyPriceMinReadyToCamp { get; set; }
        public double NightlyPriceMaxReadyToCamp { get; set; }
        public int PriceAdultsQty { get; set; }
        public int PriceChildrenQty { get; set; }
        public string PriceNote { get; set; }
        public bool HasAnyRate { get; set; }
    }

    /// <summary>
    /// Counts are ints that default to zero, so a missing count and a real zero look the same. The
    /// bool flags, such as SitesNoService beside NbSitesNoService, are held apart from the counts.
    /// </summary>
    public class Sites
    {
        public int NbTotalSites { get; set; }
        public int CommunityHallCapacity { get; set; }
        public int NbSitesNoService { get; set; }
        public int NbSitesOneService { get; set; }
        public int NbSitesTwoServices { get; set; }
        public int NbSitesThreeServices { get; set; }
        /// <summary>
        /// Stored as its own value, not summed from the nine NbReadyToCamp counts below it.
        /// </summary>
        public int NbTotalReadyToCamp { get; set; }
        public int NbReadyToCampCabin { get; set; }
        public int NbReadyToCampCaravan { get; set; }
        public int NbReadyToCampCaravanTent { get; set; }
        public int NbReadyToCampChalet { get; set; }
        public int NbReadyToCampIgloo { get; set; }
        public int NbReadyToCampTent { get; set; }
        public int NbReadyToCampTipi { get; set; }
        public int NbReadyToCampTreeLodging { get; set; }
        public int NbReadyToCampYurt { get; set; }
        /// <summary>
        /// A whole-number percentage, for example 40 for 40 percent.
        /// </summary>
        public int SitesForTravelersPercentage { get; set; }
        public string SitesMapUrl { get; set; }
        public bool Electricity1520Amps { get; set; }
        public bool Electricity30Amps { get; set; }
        public bool Electricity50Amps { get; set; }
        public bool SitesNoService { get; set; }
        public bool SitesOneService { get; set; }
        public bool SitesTwoServices { get; set; }
        public bool SitesThreeServices { get; set; }
        public bool PullThroughSitesAvailable { get; set; }
        public bool SitesMore2500Sqft { get; set; }
        public bool SeasonalCamper { get; set; }
        public bool RvsOnly { get; set; }
        public bool TentsOnly { get; set; }
        public bool HasReadyToCampBookingConditions { get; set; }
        public SitesTranslations Translations { get; set; }
    }

    /// <summary>
    /// Strings keyed by the same names as Sites members. The four bool flags SitesNoService through
    /// SitesThreeServices have no entry here; only their Nb counts do. Translations itself has no
    /// entry either.
    /// </summary>
    public class SitesTranslations
    {
        public string NbTotalSites { get; set; }
        public string SitesMapUrl { get; set; }
        public string CommunityHallCapacity { get; set; }
        public string Electricity1520Amps { get; set; }
        public string Electricity30Amps { get; set; }
        public string Electricity50Amps { get; set; }
        public string NbSitesNoService { get; set; }
        public string NbSitesOneService { get; set; }
        public string NbSitesTwoServices { get; set; }
        public string NbSitesThreeServices { get; set; }
        public string NbTotalReadyToCamp { get; set; }
        public string PullThroughSitesAvailable { get; set; }
        public string SitesForTravelersPercentage { get; set; }
        public string SitesMore2500Sqft { get; set; }
        public string SeasonalCamper { get; set; }
        public string RvsOnly { get; set; }
        public string TentsOnly { get; set; }
        public string HasReadyToCampBookingConditions { get; set; }
        public string NbReadyToCampCabin { get; set; }
        public string NbReadyToCampCaravan { get; set; }
        public string NbReadyToCampCaravanTent { get; set; }
        public string NbReadyToCampChalet { get; set; }
        public string NbReadyToCampIgloo { get; set; }
        public string NbReadyToCampTent { get; set; }
        public string NbReadyToCampTipi { get; set; }
        public string NbReadyToCampTreeLodging { get; set; }
        public string NbReadyToCampYurt { get; set; }
    }

    /// <summary>
    /// Service and CampingActivity each carry a title and an Icon. An activity also nests a list of
    /// sub-activity titles.
    /// </summary>
    public class Service
    {
        public string Title { get; set; }
        public Icon Image { get; set; }
    }

    public class CampingActivity
    {
        public string Title { get; set; }
        public Icon Image { get; set; }
        public List<SubActivity> Activities { get; set; }
    }

    public class SubActivity
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// Wraps a single Src string.
    /// </summary>
    public class Icon
    {
        public string Src { get; set; }
    }
}
