using System;
using Telbera.Common.Interfaces;
using Telbera.Common.Logger;
using Telbera.CloudSync.Common.CloudPersistence;
using Telbera.MobileAction.ContentPages;
using Telbera.MobileAction.DependencyService;
using Xamarin.Forms;

namespace Telbera.MobileAction
{
    /// <summary>
    /// The shared Xamarin.Forms application: main page, notification hookup and app-wide state.
    /// </summary>
    public class App : Application
    {
        public static DependencyResolver DependencyResolver { get; } = new DependencyResolver();

        /// <summary>
        /// When true, FileService opens a file as a modal page itself; otherwise it messages the main page.
        /// </summary>
        public static bool File;

        /// <summary>
        /// Set when the last notification was the "Read Notification" marker.
        /// </summary>
        public static bool NotificationRequest;

        /// <summary>
        /// The cloud's blob client, set by the host at launch from Info.plist.
        /// </summary>
        public static BlobServiceClient BlobServiceClient { get; set; }

        public App()
        {
            MainPage = new MasterPage();

            var service = Xamarin.Forms.DependencyService.Get<INotificationService>();
            if (service != null)
            {
                service.NotificationReceived += OnNotificationReceived;
                service.Initialize();
            }
        }

        /// <summary>
        /// Runs the sign-out, then clears the ADFS web login when an authenticator is registered.
        /// </summary>
        public static void PerformCloudLogout(Action signOut)
        {
            signOut();
            DependencyResolver.Resolve<IAdalAuthenticator>()?.ClearADFS();
        }

        private static void OnNotificationReceived(object sender, EventArgs e)
        {
            var args = e as NotificationEventArgs;
            Logger.LogInfo("Notification received: " + args?.Message);
        }
    }
}
