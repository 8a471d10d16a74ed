// Stands in for Xamarin.Essentials (not served here): the phone's position, none until one is set.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// GetLocationAsync ignores the requested accuracy and returns the last SetLocation value, null
    /// at first, with no permission check or fix from the device.
    /// </summary>
    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        private static volatile Location _location;

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(_location);

        public static void SetLocation(Location location)
        {
            _location = location;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
