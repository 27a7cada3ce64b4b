/*
 * Watches one remote host through SystemConfiguration and turns its changes into a static event.
 * IsHostReachable both answers and sets up the watch: on the first call or a new host it disposes
 * the old watcher, creates one for the host and schedules it on the main run loop, and OnChange
 * then raises ReachabilityChanged. HostName is only stored here; DeviceService sets it and passes
 * it in.
 */
using System;
using CoreFoundation;
using SystemConfiguration;

namespace Telbera.Common.iOS.Code
{
    public static class Reachability
    {
        public static string HostName;

        // adHoc Wi-Fi
        static NetworkReachability _adHocWiFiNetworkReachability;

        static NetworkReachability _defaultRouteReachability;

        static NetworkReachability _remoteHostReachability;

        static string _remoteHost;

        public static event EventHandler ReachabilityChanged;

        /// <summary>
        /// Takes a host name or a URL. The host stays watched, so a change of its reachability
        /// raises ReachabilityChanged.
        /// </summary>
        public static bool IsHostReachable(string host)
        {
            if (string.IsNullOrEmpty(host))
                return false;

            if (Uri.TryCreate(host, UriKind.Absolute, out var uri))
                host = uri.Host;

            if (_remoteHostReachability == null || _remoteHost != host)
            {
                _remoteHostReachability?.Dispose();
                _remoteHost = host;
                _remoteHostReachability = new NetworkReachability(host);
                _remoteHostReachability.SetNotification(OnChange);
                _remoteHostReachability.Schedule(CFRunLoop.Main, CFRunLoop.ModeDefault);
            }

            // Reachable must be set and ConnectionRequired clear; if the flags can't be read the
            // answer is false.
            return _remoteHostReachability.TryGetFlags(out var flags)
                && (flags & NetworkReachabilityFlags.Reachable) != 0
                && (flags & NetworkReachabilityFlags.ConnectionRequired) == 0;
        }

        static void OnChange(NetworkReachabilityFlags flags)
        {
            var changed = ReachabilityChanged;

            if (changed != null)
            {
                changed(null, EventArgs.Empty);
            }
        }
    }

    public enum NetworkStatus
    {
        // Apple NetworkStatus Compatible Names.
        NotReachable = 0,

        ReachableViaCarrierDataNetwork = 1,

        ReachableViaWiFiNetwork = 2,
    }
}
