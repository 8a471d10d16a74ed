// Stands in for the ZalraLin backend (not to be had): the in-memory data, loaded fresh from seed.json at each start.
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraLin.Client.Models;

namespace ZalraLin.Api
{
    // Tests that change it while the server runs take lock (data).
    public class ApiData
    {
        public string Campaign;
        public string LatestVersion;
        public decimal Price;
        public Dictionary<string, decimal> PromoCodes = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
        public CouponGuide Guide;
        public SearchCriterias Criterias;
        public SitesTranslations SiteLabels;
        public Dictionary<string, string> Services = new Dictionary<string, string>();
        public Dictionary<string, Activity> Activities = new Dictionary<string, Activity>();
        public List<Campground> Campgrounds = new List<Campground>();
        public List<Partner> Partners = new List<Partner>();
        public List<LastMinuteOffer> Offers = new List<LastMinuteOffer>();
        public List<Account> Accounts = new List<Account>();
        public Dictionary<string, FacebookIdentity> Facebook = new Dictionary<string, FacebookIdentity>();
        public List<Payment> Payments = new List<Payment>();

        public int Season => int.Parse(Campaign);

        public Account FindByEmail(string email) => Accounts.FirstOrDefault(a => !string.IsNullOrEmpty(email) && string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));

        public Account Add(Account account)
        {
            account.Id = "a" + (Accounts.Count + 1);
            Accounts.Add(account);
            return account;
        }

        // Book price with a promo code; null for an unknown code.
        public decimal? PriceFor(string promoCode) => string.IsNullOrWhiteSpace(promoCode) ? Price : PromoCodes.TryGetValue(promoCode.Trim(), out var price) ? price : null;
    }

    public class Campground
    {
        public string Id, Name, City, PostalCode, Rating, Type, PriceNote;
        public double Lat, Lon;
        public int Photos;
        public int[] Amps = new int[0];
        public string[] Activities = new string[0], Services = new string[0], Flags = new string[0];
        public Dictionary<string, int> ReadyToCamp = new Dictionary<string, int>();
        // Rates: nightly min/max, weekly, monthly, season, ready-to-camp nightly, then adults and children per rate.
        public double[] Rates = new double[0];
        // Sites: with no/one/two/three services, % for travelers, community hall capacity.
        public int[] Sites = new int[0];
        public GeneralInformations Info = new GeneralInformations();
        public List<Coupon> Coupons = new List<Coupon>();
    }

    public class Activity
    {
        public string Title;
        public string[] Subs = new string[0];
    }

    public class Account
    {
        public string Id, Email, FullName, Password, FbId, AppleId;
        public bool Disabled;
        public int? BookSeason;
        public List<Redeem> Redeems = new List<Redeem>();
    }

    public class FacebookIdentity
    {
        public string Id, Name, Email;
    }

    public class Payment
    {
        public Guid Id;
        public string AccountId, PromoCode, OrderNumber, TransactionNumber, CardBrand, Status;
        public decimal Total;
    }
}
