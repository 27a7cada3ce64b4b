using System;
using SystemConfiguration;

namespace Telbera.Common.iOS.Code
{
    /// <summary>
    /// Holds the target host and the reachability changed event shared by the whole app.
    /// </summary>
    public static class Reachability
    {
        public static string HostName;

        // adHoc Wi-Fi
        static NetworkReachability _adHocWiFiNetworkReachability;

        static NetworkReachability _defaultRouteReachability;

        static NetworkReachability _remoteHostReachability;

        public static event EventHandler ReachabilityChanged;

        /// <summary>
        /// Copying the handler first avoids a null call if a subscriber leaves between check and
        /// invoke.
        /// </summary>
        static void OnChange(NetworkReachabilityFlags flags)
        {
            var chanaged = ReachabilityChanged;

            if (chanaged != null)
            {
                chanaged(null, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Values 0 to 2 follow Apple's reachability status order.
    /// </summary>
    public enum NetworkStatus
    {
        // Apple NetworkStatus Compatible Names.
        NotReachable = 0,

        ReachableViaCarrierDataNetwork = 1,

        ReachableViaWiFiNetwork = 2,
    }
}
