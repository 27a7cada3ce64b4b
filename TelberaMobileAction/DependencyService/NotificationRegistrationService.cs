/*
 * Sends the device's push token to the cloud as an installation record with an HTTP PUT, and is
 * registered with the Forms DependencyService. Every failure is logged and swallowed, so callers
 * can await RegisterDevice without handling errors.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telbera.Common.Interfaces;
using Telbera.Common.Logger;

[assembly: Xamarin.Forms.Dependency(typeof(Telbera.MobileAction.DependencyService.NotificationRegistrationService))]
namespace Telbera.MobileAction.DependencyService
{
    /// <summary>
    /// Registers the device's installation (APNs token) with the cloud's push backend.
    /// </summary>
    public class NotificationRegistrationService : INotificationRegistrationService
    {
        /// <summary>
        /// One client is shared by all calls, so repeated registrations reuse connections instead
        /// of opening new sockets.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        public async Task RegisterDevice()
        {
            try
            {
                var installation = Resolver.Resolve<IDeviceInstallationService>();
                // Nothing is sent unless the service resolves, notifications are supported and the
                // token is non-empty.
                if (installation == null || !installation.NotificationsSupported || string.IsNullOrEmpty(installation.Token))
                {
                    return;
                }

                var token = installation.Token;
                // The token serves as the installation id and the push channel and also names the
                // resource, so registering the same token again targets the same URI.
                var json = JsonConvert.SerializeObject(new { installationId = token, platform = "apns", pushChannel = token });
                using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
                using (var response = await _httpClient.PutAsync(new Uri(App.BlobServiceClient.Uri, "installations/" + token), content))
                {
                    response.EnsureSuccessStatusCode();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
    }
}
