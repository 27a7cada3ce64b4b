/*
 * Holds the APNs device token for the iOS app and reports whether push notifications are
 * supported, and is registered as the IDeviceInstallationService for the Xamarin.Forms
 * DependencyService.
 */
using Telbera.MobileAction.DependencyService;
using Telbera.MobileAction.iOS.DependencyService;
using Foundation;
using UIKit;
using UserNotifications;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceInstallationService))]
namespace Telbera.MobileAction.iOS.DependencyService
{
    public class DeviceInstallationService : IDeviceInstallationService
    {
        /// <summary>
        /// The minimum OS version for notifications is 13.0, so NotificationsSupported is true on
        /// 13.0 or later and false on a system such as 12.4.
        /// </summary>
        private const int SupportedVersionMajor = 13;
        private const int SupportedVersionMinor = 0;

        private string _token;

        /// <summary>
        /// The token set by the app delegate, kept in _token and read by the registration.
        /// </summary>
        public string Token
        {
            get
            {
                return _token;
            }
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
