/*
 * Checks the app's core rules without starting its pages: email and password validation, distance
 * text, and the value converters defined in the app's resources. Converters are looked up by key
 * and called directly.
 */
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZalraLin.Core.Helpers;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;

namespace ZalraLin.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void An_email_needs_a_name_an_at_and_a_dotted_domain_and_a_password_six_characters()
        {
            Assert.True(ValidationHelper.IsValidEmail("camper@example.com"));
            // Rejected emails include null, empty, a missing at sign, a domain without a dot, a
            // space and a second at sign.
            foreach (var email in new[] { null, "", "camper", "camper@example", "camp er@example.com", "a@b@example.com" })
            {
                Assert.False(ValidationHelper.IsValidEmail(email), email);
            }

            Assert.True(ValidationHelper.IsValidPassword("secret"));
            // Five characters fail and six pass.
            Assert.False(ValidationHelper.IsValidPassword("short"));
            Assert.False(ValidationHelper.IsValidPassword(null));
        }

        [Fact]
        public void The_distance_is_in_km_from_the_user_and_absent_without_a_location_or_coordinates()
        {
            // The culture is fixed so the distance uses a dot as its decimal separator.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            // One degree of latitude along the same meridian is about 111.2 km.
            Assert.Equal($"111.2 {Master.km}", DistanceHelper.GetDistanceString("46", "-72", new Location(45, -72)));
            Assert.Null(DistanceHelper.GetDistanceString("46", "-72", null));
            // Coordinates that do not parse give no distance.
            Assert.Null(DistanceHelper.GetDistanceString("", "n/a", new Location(45, -72)));
        }

        [Fact]
        public void The_user_modes_are_the_coupon_modes_the_converters_test()
        {
            Assert.Equal(true, Convert("CouponModeToBool", CouponMode.Guest));
            Assert.Equal(true, Convert("CouponModeToBool", CouponMode.AuthNoCoupons));
            Assert.Equal(false, Convert("CouponModeToBool", CouponMode.AuthWithCoupons));
            // The "I" parameter inverts the result.
            Assert.Equal(true, Convert("CouponModeToBool", CouponMode.AuthWithCoupons, "I"));

            Assert.Equal(Master.coupon_sign_up_title, Convert("CouponModeToBuyCouponBookString", CouponMode.Guest, "Button"));
            Assert.Equal(Master.coupon_buy_book_to_access_coupons, Convert("CouponModeToBuyCouponBookString", CouponMode.AuthNoCoupons));
            Assert.Equal(string.Empty, Convert("CouponModeToBuyCouponBookString", CouponMode.AuthWithCoupons, "Button"));
        }

        [Fact]
        public void Empty_values_hide_and_filled_values_show_through_the_app_converters()
        {
            // Zero, an empty list, an empty string and null all count as empty.
            foreach (var empty in new object[] { 0, new List<string>(), string.Empty, null })
            {
                Assert.Equal(false, Convert("EmptyOrNullToInvisible", empty));
                Assert.Equal(true, Convert("EmptyOrNullToVisible", empty));
            }

            foreach (var filled in new object[] { 2, new List<string> { "Wi-Fi" }, "R-12" })
            {
                Assert.Equal(true, Convert("EmptyOrNullToInvisible", filled));
                Assert.Equal(false, Convert("EmptyOrNullToVisible", filled));
            }

            Assert.Equal(false, Convert("NullToInvisible", null));
            Assert.Equal(true, Convert("NullToInvisible", "banner.png"));
            Assert.Equal(true, Convert("NullToVisible", null));
        }

        private static object Convert(string key, object value, string parameter = null)
        {
            // Each call starts CoreApp and takes the converter from its resources by key.
            return ((IValueConverter)CoreApp.Start().Resources[key]).Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);
        }
    }
}
