/*
 * Turns a pair of text coordinates into a localized kilometre string, using the haversine formula
 * on a sphere of radius 6371 km.
 */
using System;
using System.Globalization;
using Xamarin.Essentials;
using ZalraLin.Localization;

namespace ZalraLin.Core.Helpers
{
    public static class DistanceHelper
    {
        private const double EarthRadiusKm = 6371;

        // Great-circle distance from the user to the coordinates, e.g. "12.3 km"; null without a location or with unreadable coordinates.
        public static string GetDistanceString(string latitude, string longitude, Location position)
        {
            // Parsing uses the invariant culture, so "45.5" is read but "45,5" fails and the
            // method returns null.
            if (position == null
                || !double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
            {
                return null;
            }

            double Radians(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Radians(lat - position.Latitude) / 2), 2)
                    + Math.Cos(Radians(position.Latitude)) * Math.Cos(Radians(lat)) * Math.Pow(Math.Sin(Radians(lon - position.Longitude) / 2), 2);
            // a is the haversine of the central angle, and 2·R·asin(√a) gives the arc length. For
            // example, one degree of latitude apart gives about 111.2 km.
            var km = 2 * EarthRadiusKm * Math.Asin(Math.Sqrt(a));
            // The number uses the current culture and one decimal, so 12.34 km shows as "12.3" or
            // "12,3" depending on the device.
            return $"{km.ToString("0.0", CultureInfo.CurrentCulture)} {Master.km}";
        }
    }
}
