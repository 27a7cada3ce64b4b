using Telbera.MobileAction.DependencyService;
using Telbera.MobileAction.iOS.DependencyService;
using Foundation;
using UIKit;
using UserNotifications;

namespace Telbera.MobileAction.iOS.DependencyService
{
    public class DeviceInstallationService : IDeviceInstallationService
    {
        /// <summary>
        /// Notifications count as supported only on iOS 13.0 or later.
        /// </summary>
        private const int SupportedVersionMajor = 13;
        private const int SupportedVersionMinor = 0;

        private string _token;

        /// <summary>
        /// Write-only. The token set by the app delegate is kept in _token.
        /// </summary>
        public string Token
        {
            set
            {
                _token = value;
            }
        }

        public bool NotificationsSupported
        {
            get
            {
                return NSProcessInfo.ProcessInfo.IsOperatingSystemAtLeastVersion(new NSOperatingSystemVersion(
                    SupportedVersionMajor, SupportedVersionMinor, 0));
            }
        }
    }
}
