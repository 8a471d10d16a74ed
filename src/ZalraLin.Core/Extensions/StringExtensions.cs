/*
 * Supplies string helpers for building absolute URLs from the configured base address and for
 * formatting camping prices into localized text.
 */
using System.Globalization;
using ZalraLin.Localization;
using ZalraLin.Settings;

namespace ZalraLin.Core.Extensions
{
    public static class StringExtensions
    {
        public static string GetUrlWithBaseAddress(this string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            // Only one leading slash is removed, so "/img/a.png" becomes BaseAddress plus
            // "img/a.png", while "//x" keeps one slash.
            url = url[0] == '/' ? url.Remove(0, 1) : url;

            return AppConfig.Instance.BaseAddress + url;
        }

        public static string GetCampingRate(this double price)
        {
            // A price of exactly zero gives null instead of a formatted price.
            if (price == 0) return null;

            // N2 uses the current culture, so 12.5 becomes "12.50" in en-US before it is inserted
            // into the camping_cost format.
            return string.Format(Master.camping_cost, price.ToString("N2", CultureInfo.CurrentCulture));
        }
    }
}
