// Stands in for Microsoft.AppCenter (not served here): records which services the app starts; sends nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Start only records each service type once, ignoring the secret, and SetEnabledAsync only
    /// sets a flag; nothing is collected or sent as App Center would.
    /// </summary>
    public static class AppCenter
    {
        private static readonly List<Type> _startedServices = new List<Type>();

        public static IReadOnlyList<Type> StartedServices
        {
            get
            {
                lock (_startedServices)
                {
                    return _startedServices.ToArray();
                }
            }
        }

        public static void Start(string appSecret, params Type[] services)
        {
            lock (_startedServices)
            {
                foreach (var service in services)
                {
                    if (!_startedServices.Contains(service))
                    {
                        _startedServices.Add(service);
                    }
                }
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static bool Enabled { get; private set; }

        public static Task SetEnabledAsync(bool enabled)
        {
            Enabled = enabled;
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
