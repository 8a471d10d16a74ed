/*
 * Central colour palette: base colours come from hex strings and one RGB triple, and role-named
 * colours reuse those base values. Changing a base colour such as Grey therefore also changes
 * every role colour that reuses it, like DefaultText and TabBarIconTintColor.
 */
using Xamarin.Forms;

namespace ZalraLin.Core
{
    public static class AppColors
    {
        public static readonly Color Green = Color.FromHex("7AC142");
        public static readonly Color DisabledGreen = Color.FromHex("CAE7B4");
        public static readonly Color Blue = Color.FromHex("60BFE5");
        public static readonly Color FacebookBlue = Color.FromHex("3B5998");
        public static readonly Color DisabledBlue = Color.FromHex("C0E6F5");
        public static readonly Color Red = Color.FromHex("CE3D3D");
        public static readonly Color Grey = Color.FromHex("525F69");
        public static readonly Color LightGrey = Color.FromHex("B0AFAF");
        /// <summary>
        /// FromRgb takes integer channels from 0 to 255.
        /// </summary>
        public static readonly Color Orange = Color.FromRgb(223, 107, 21);

        /// <summary>
        /// Static readonly fields initialize in textual order, so each base colour must be declared
        /// above any alias that reads it; otherwise the alias would get default(Color).
        /// </summary>
        public static readonly Color DefaultText = AppColors.Grey;
        public static readonly Color TabBarIconTintColor = AppColors.Grey;
        public static readonly Color ConnectivityBanner = AppColors.Orange;
        public static readonly Color TabBarColor = Color.FromHex("FAFAFA");
        public static readonly Color LightText = AppColors.LightGrey;

        public static readonly Color DisabledLightGrey = Color.FromHex("ECECEC");
        public static readonly Color LightGreySeparator = Color.FromHex("F0F0F0");
        public static readonly Color CellWhiteBackground = Color.FromHex("FBFBFB");

        public static readonly Color WhiteText = Color.White;
        public static readonly Color BlackText = Color.Black;
        
        /// <summary>
        /// FromHex accepts the value with or without a leading '#', so these match the style of the
        /// hex strings above.
        /// </summary>
        public static readonly Color DownloadedCouponBorder = Color.FromHex("#c7e8f5");
        public static readonly Color DownloadedCouponBackground = Color.FromHex("#f6fbfd");

        public static readonly Color CarouselIndicatorGray = Color.Gray;
        public static readonly Color CarouselIndicatorBlack = Color.Black;

        public static readonly Color DefaultCampingBackground = Color.FromHex("#889196");

        public static readonly Color DefaultBackgroundColor = Color.White;
    }
}
