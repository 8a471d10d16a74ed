// Stands in for Xamarin.Essentials (not served here): browser, maps, mail and dialer, recorded and printed instead of opened.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Browser, Map, Email and PhoneDialer open nothing: each call appends a text line to
    /// DeviceRequests and hands it to Printer, which writes to the console unless replaced or set
    /// to null.
    /// </summary>
    public static class DeviceRequests
    {
        private static readonly List<string> _all = new List<string>();

        public static Action<string> Printer { get; set; } = Console.WriteLine;

        public static IReadOnlyList<string> All
        {
            get
            {
                lock (_all)
                {
                    return _all.ToArray();
                }
            }
        }

        public static void Clear()
        {
            lock (_all)
            {
                _all.Clear();
            }
        }

        internal static void Record(string request)
        {
            lock (_all)
            {
                _all.Add(request);
            }

            Printer?.Invoke(request);
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            DeviceRequests.Record("browser: " + new Uri(uri).OriginalString);
            return Task.CompletedTask;
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            DeviceRequests.Record(string.Format(CultureInfo.InvariantCulture, "map: {0},{1} {2}", location.Latitude, location.Longitude, options?.Name).TrimEnd());
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            DeviceRequests.Record("email: " + string.Join(";", message?.To ?? new List<string>()));
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            DeviceRequests.Record("dial: " + number);
        }
    }
}
