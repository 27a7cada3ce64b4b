namespace Telbera.MobileAction.DependencyService
{
    /// <summary>
    /// The device's push installation: its APNs token and whether notifications are supported.
    /// </summary>
    public interface IDeviceInstallationService
    {
        string Token { get; set; }

        bool NotificationsSupported { get; }
    }
}
