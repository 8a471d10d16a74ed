// Stands in for Xamarin.Essentials (not served here): the phone's network state, which really cuts its HTTP traffic.
using System;
using System.Net;
using System.Net.Http;

namespace Xamarin.Essentials
{
    /// <summary>
    /// NetworkAccess starts as Internet and changes only through SetNetworkAccess, never from the
    /// device; any other value sends HTTP traffic to a dead local proxy, so requests fail.
    /// </summary>
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static volatile NetworkAccess _networkAccess = NetworkAccess.Internet;

        public static NetworkAccess NetworkAccess => _networkAccess;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static void SetNetworkAccess(NetworkAccess access)
        {
            NetworkProxy.Install();
            if (_networkAccess == access)
            {
                return;
            }

            _networkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    // The default proxy of every HttpClient: direct while the network is up, an unreachable proxy while it is down.
    internal sealed class NetworkProxy : IWebProxy
    {
        private static readonly Uri _nowhere = new Uri("http://127.0.0.1:9/");
        private static NetworkProxy _installed;

        public ICredentials Credentials { get; set; }

        public static void Install()
        {
            if (_installed == null)
            {
                _installed = new NetworkProxy();
                HttpClient.DefaultProxy = _installed;
            }
        }

        public Uri GetProxy(Uri destination) => _nowhere;

        public bool IsBypassed(Uri host) => Connectivity.NetworkAccess == NetworkAccess.Internet;
    }

    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
            NetworkProxy.Install();
        }
    }
}
