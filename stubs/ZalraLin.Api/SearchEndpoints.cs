// Stands in for the ZalraLin backend (not to be had): campground search, autocomplete, criteria and camping cards.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Http;
using ZalraLin.Client.Models;
using ZalraLin.Localization;

namespace ZalraLin.Api
{
    public sealed partial class ApiServer
    {
        public const int PageSize = 10;
        public const double NearbyKilometers = 100;

        private void MapSearch()
        {
            Map("GET", "GoCampingSearch/SearchCriterias", c => Json(c.Data.Criterias));

            Map("GET", "GoCampingSearch/AutoComplete", c =>
            {
                var query = c.Query("searchQuery")?.Trim() ?? string.Empty;
                if (query.Length < 2)
                {
                    return Json(new AutoCompleteSearch[0]);
                }
                IEnumerable<AutoCompleteSearch> Group(string title, string field, Func<Campground, string> value) =>
                    c.Data.Campgrounds.Select(value).Where(v => Has(v, query)).Distinct().OrderBy(v => v).Take(5)
                        .Select(v => new AutoCompleteSearch { Category = title, Label = v, Parameters = new AutoCompleteParameters { Field = field } });
                return Json(Group("Cities", "city", g => g.City).Concat(Group("Campgrounds", "name", g => g.Name)).ToList());
            });

            Map("POST", "GoCampingSearch/SearchCampingsResults", c =>
            {
                var search = c.Read<SearchBody>() ?? new SearchBody();
                bool.TryParse(c.Query("showAll"), out var showAll);
                int.TryParse(c.Query("pageIndex"), out var pageIndex);
                var found = c.Data.Campgrounds.Where(g => Matches(g, search)).OrderBy(g => g.Name).ToList();
                if (double.TryParse(search.Latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                    && double.TryParse(search.Longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                {
                    found = found.Where(g => Kilometers(lat, lon, g.Lat, g.Lon) <= NearbyKilometers).OrderBy(g => Kilometers(lat, lon, g.Lat, g.Lon)).ToList();
                }
                var page = showAll ? found : found.Skip(pageIndex * PageSize).Take(PageSize).ToList();
                return Json(new CouponResponse
                {
                    Campings = page.Select(g => Fill(new Camping { ImagePath = $"images/campings/{g.Id}.png", CouponsCount = g.Coupons.Count }, g)).ToList(),
                    HasMoreResults = !showAll && (pageIndex + 1) * PageSize < found.Count
                });
            });

            Map("GET", "GoCampingCard/GetCampingCard", c => Card(c, null));
            Map("GET", "GoCampingCard/GetCampingCardAuthenticated", c => c.User is { } user ? Card(c, user) : Status(401));
        }

        // Activities and more-filters must all match; ratings and ready-to-camp types any of them; the Go ZalraLin label means "has coupons".
        private static bool Matches(Campground g, SearchBody s)
        {
            return s.SelectedFacilities.All(a => g.Activities.Contains(a))
                && (string.IsNullOrEmpty(s.SelectedElectricity) || g.Amps.Any(a => a.ToString() == s.SelectedElectricity))
                && (s.SelectedRatings.Length == 0 || s.SelectedRatings.Contains(g.Rating))
                && (s.SelectedReadyToCamp.Length == 0 || s.SelectedReadyToCamp.Any(g.ReadyToCamp.ContainsKey))
                && (string.IsNullOrEmpty(s.SelectedCampgroundTypes) || s.SelectedCampgroundTypes == g.Type)
                && s.SelectedMoreFilters.All(f => f == Master.go_zalralin ? g.Coupons.Count > 0 : g.Flags.Contains(f))
                && (string.IsNullOrWhiteSpace(s.Query)
                    || (s.Field == "city" ? Same(g.City, s.Query) : s.Field == "name" ? Has(g.Name, s.Query) : Has(g.Name, s.Query) || Has(g.City, s.Query)));
        }

        private static double Kilometers(double lat1, double lon1, double lat2, double lon2)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return 12742 * Math.Asin(Math.Sqrt(a));
        }

        private static T Fill<T>(T camping, Campground g) where T : BaseCamping
        {
            camping.ApiId = g.Id;
            camping.Name = g.Name;
            camping.City = g.City;
            camping.Latitude = g.Lat.ToString(CultureInfo.InvariantCulture);
            camping.Longitude = g.Lon.ToString(CultureInfo.InvariantCulture);
            return camping;
        }

        // The campground's coupons with the user's redeem (downloaded/used) when signed in; coupon images are absolute URLs.
        private static CampingCoupons CouponsOf(Call c, Campground g, IEnumerable<Coupon> coupons, Account user)
        {
            return Fill(new CampingCoupons
            {
                Coupons = coupons.Select(k => new CouponWithRedeem
                {
                    Coupon = new Coupon { Id = k.Id, Name = k.Name, Restrictions = k.Restrictions ?? new string[0], ImageUrl = $"{c.BaseUrl}images/coupons/{k.Id}.png" },
                    Redeem = user?.Redeems.FirstOrDefault(r => r.CouponId == k.Id)
                }).ToList()
            }, g);
        }

        private static IResult Card(Call c, Account user)
        {
            var g = c.Data.Campgrounds.FirstOrDefault(x => x.Id == c.Query("campingId"));
            if (g == null)
            {
                return Status(404);
            }

            var info = Clone(g.Info);
            info.CampingName = g.Name;
            info.City = g.City;
            info.PostalCode = g.PostalCode;
            info.Latitude = g.Lat;
            info.Longitude = g.Lon;
            info.Rating = g.Rating;
            info.Gallery = Enumerable.Range(1, g.Photos).Select(i => new GalleryImage { Url = $"images/campings/{g.Id}-{i}.png" }).ToList();

            double R(int i) => i < g.Rates.Length ? g.Rates[i] : 0;
            var pricing = new Pricing
            {
                NightlyPriceMin = R(0), NightlyPriceMax = R(1), WeeklyPriceMin = R(2), WeeklyPriceMax = R(3), MonthlyPriceMin = R(4), MonthlyPriceMax = R(5),
                SeasonPriceMin = R(6), SeasonPriceMax = R(7), NightlyPriceMinReadyToCamp = R(8), NightlyPriceMaxReadyToCamp = R(9),
                PriceAdultsQty = (int)R(10), PriceChildrenQty = (int)R(11), PriceNote = g.PriceNote, HasAnyRate = g.Rates.Take(10).Any(r => r > 0)
            };

            int S(int i) => i < g.Sites.Length ? g.Sites[i] : 0;
            var sites = new Sites
            {
                NbSitesNoService = S(0), NbSitesOneService = S(1), NbSitesTwoServices = S(2), NbSitesThreeServices = S(3),
                SitesNoService = S(0) > 0, SitesOneService = S(1) > 0, SitesTwoServices = S(2) > 0, SitesThreeServices = S(3) > 0,
                NbTotalSites = S(0) + S(1) + S(2) + S(3), SitesForTravelersPercentage = S(4), CommunityHallCapacity = S(5),
                Electricity1520Amps = g.Amps.Contains(15), Electricity30Amps = g.Amps.Contains(30), Electricity50Amps = g.Amps.Contains(50),
                NbTotalReadyToCamp = g.ReadyToCamp.Values.Sum(), HasReadyToCampBookingConditions = g.ReadyToCamp.Count > 0,
                SitesMapUrl = g.Sites.Length > 0 ? $"{c.BaseUrl}images/maps/{g.Id}.png" : null,
                Translations = c.Data.SiteLabels
            };
            foreach (var flag in g.Flags)
            {
                typeof(Sites).GetProperty(flag)?.SetValue(sites, true);
            }
            foreach (var unit in g.ReadyToCamp)
            {
                typeof(Sites).GetProperty("NbReadyToCamp" + unit.Key)?.SetValue(sites, unit.Value);
            }

            return Json(new CampingCard
            {
                GeneralInformationsModel = info,
                Pricing = pricing,
                Sites = sites,
                Services = g.Services.Select(k => new Service { Title = c.Data.Services[k], Image = new Icon { Src = $"images/services/{k}.png" } }).ToList(),
                Activities = g.Activities.Select(k => new CampingActivity
                {
                    Title = c.Data.Activities[k].Title,
                    Image = new Icon { Src = $"images/activities/{k}.svg" },
                    Activities = c.Data.Activities[k].Subs.Select(t => new SubActivity { Title = t }).ToList()
                }).ToList(),
                CampingCoupons = CouponsOf(c, g, g.Coupons, user)
            });
        }

        private sealed class SearchBody
        {
            public string[] SelectedFacilities { get; set; } = new string[0];
            public string[] SelectedRatings { get; set; } = new string[0];
            public string[] SelectedReadyToCamp { get; set; } = new string[0];
            public string[] SelectedMoreFilters { get; set; } = new string[0];
            public string SelectedElectricity { get; set; }
            public string SelectedCampgroundTypes { get; set; }
            public string Latitude { get; set; }
            public string Longitude { get; set; }
            public string Query { get; set; }
            public string Field { get; set; }
        }
    }
}
