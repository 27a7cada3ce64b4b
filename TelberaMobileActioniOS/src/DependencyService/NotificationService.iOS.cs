/*
 * Registers with iOS for push and local notifications and turns each received message into app
 * actions. Initialize asks for permission and registers for remote notifications.
 * ReceiveNotification raises NotificationReceived, then either flags a read request or parses the
 * message as NotificationData JSON, starting a background document pull and, for one app name,
 * replacing the main page; it ends by updating the badge and scheduling a local notification.
 * PullListFiles downloads the referenced document and opens each of its tracked files through
 * FileService.Open on the main thread.
 */
using System;
using Telbera.CloudSync.Common;
using Telbera.CloudSync.Common.CloudPersistence;
using Telbera.CloudSync.Common.FileCloudPersistence;
using Telbera.Common.Logger;
using Telbera.MobileAction.ContentPages;
using Telbera.MobileAction.DependencyService;
using Telbera.MobileAction.Helpers;
using Telbera.MobileAction.LocalData.FileSystem;
using Telbera.MobileAction.LocalData.FileSystem.FileFinder.Documents;
using CoreGraphics;
using Foundation;
using Newtonsoft.Json;
using UIKit;
using UserNotifications;
using Xamarin.Essentials;
using Xamarin.Forms;
using CryptoEngine = Telbera.CloudSync.Common.CloudPersistence.CryptoEngine;

[assembly: Dependency(typeof(Telbera.MobileAction.iOS.DependencyService.NotificationService))]
namespace Telbera.MobileAction.iOS.DependencyService
{
    using Telbera.MobileAction.iOS.Code;
    using global::Xamarin.Forms;

    public class NotificationService : INotificationService
    {
        /// <summary>
        /// Counts received notifications: each one takes the current value as its Id, so the first
        /// gets 0, and the badge is later set to the incremented count.
        /// </summary>
        private int _messageId;

        public event EventHandler NotificationReceived;

        /// <summary>
        /// The name of the push notification page.
        /// </summary>
        public static string PushNotificationPageName;

        /// <summary>
        /// The name of the push notification application.
        /// </summary>
        public static string PushNotificationAppName;

        /// <summary>
        /// A value indicating whether this <see cref="T:NotificationService"/> should open push notification pages.
        /// </summary>
        /// <value><c>true</c> if open push notification pages; otherwise, <c>false</c>.</value>
        public static bool PushNotificationOpenPages;

        /// <summary>
        /// Holds the message re-serialized as a JSON string, set just before navigating to the
        /// pushed page.
        /// </summary>
        public static string Notification;

        /// <summary>
        /// Set from the authorization callback, which may run after Initialize has returned.
        /// </summary>
        private bool _hasNotificationsPermission;

        /// <summary>
        /// Badge, alert and sound authorization is requested only on iOS 10 and later, but remote
        /// registration happens on every version.
        /// </summary>
        public void Initialize()
        {
            var app = UIApplication.SharedApplication;

            if (UIDevice.CurrentDevice.CheckSystemVersion(10, 0))
            {
                var center = UNUserNotificationCenter.Current;
                center.RequestAuthorization(UNAuthorizationOptions.Badge | UNAuthorizationOptions.Alert | UNAuthorizationOptions.Sound, (approved, err) =>
                    {
                        _hasNotificationsPermission = approved;
                    });
            }

            app.RegisterForRemoteNotifications();
        }

        public void ReceiveNotification(string title, string message, ImageSource icon)
        {
            // With no subscriber the message is dropped entirely: no parsing, badge change or
            // local notification.
            if (NotificationReceived == null)
            {
                return;
            }
            $"NotificationReceived != null".LogInformation();

            var eventArgs = new NotificationEventArgs
            {
                Id = _messageId++,
                Title = title,
                Message = message,
                Icon = icon,
            };
            System.Diagnostics.Debug.WriteLine(eventArgs.Message);

            // Subscribers see the event, with a null sender, before the message is parsed.
            NotificationReceived(null, eventArgs);

            // The literal message 'Read Notification' marks a read request; any other message is
            // treated as a NotificationData payload.
            if (eventArgs.Message == "Read Notification")
            {
                App.NotificationRequest = true;
            }
            else
            {
                App.NotificationRequest = false;
            }

            // Serializes the message string itself, so the result is that text quoted and escaped
            // as a JSON string value, not the parsed object.
            var notificationJson = JsonConvert.SerializeObject(eventArgs.Message, Newtonsoft.Json.Formatting.Indented);

            if (eventArgs.Message != "Read Notification")
            {
                // Only the first Notification entry is used; a payload whose list is null or empty
                // throws here, and the badge update and local notification below do not run.
                var values = JsonConvert.DeserializeObject<NotificationData>(eventArgs.Message);

                PushNotificationAppName = values.AppName;

                PushNotificationOpenPages = values.Notification[0].OpenPage;

                // Makes sure non-duplicate documents are downloaded and written to json file for tracked documents
                if (values.Notification[0].OpenDocument)
                {
                    // PullListFiles is async void and logs its own failures, so this method
                    // continues without waiting.
                    PullListFiles(values.Notification[0].DocumentParameters[0].DocumentNumber);
                }

                // Page navigation happens only for messages whose AppName equals this literal.
                if (PushNotificationAppName == "AppServiceMobileAction")
                {
                    PushNotificationPageName = values.Notification[0].PageName;
                    if (PushNotificationOpenPages)
                    {
                        // Var to navigate to page from FileService notification
                        Notification = notificationJson;

                        // Replaces the whole main page with a MasterPage for the named page rather
                        // than pushing onto the navigation stack.
                        Device.BeginInvokeOnMainThread(() => { App.Current.MainPage = new MasterPage(PushNotificationPageName); });
                    }
                }
            }

            // For example, after three notifications _messageId is 3, so the badge reads 3 and the
            // scheduled local notification carries 4.
            UIApplication.SharedApplication.ApplicationIconBadgeNumber = _messageId;

            var notification = new UILocalNotification
            {
                AlertAction = title,
                AlertBody = message,
                HasAction = true,
                ApplicationIconBadgeNumber = UIApplication.SharedApplication.ApplicationIconBadgeNumber + 1,
                UserInfo = NSDictionary.FromObjectsAndKeys(new[] { new NSString("happyBday") }, new[] { new NSString("BDay") })
            };

            // Create an alert sound
            UIApplication.SharedApplication.CancelAllLocalNotifications();
            notification.SoundName = UILocalNotification.DefaultSoundName;
            // Because every earlier local notification was cancelled just above, this is the only
            // one left pending.
            UIApplication.SharedApplication.ScheduleLocalNotification(notification);
        }

        /// <summary>
        /// Downloads the document from blob storage, then opens every tracked file recorded for
        /// that document number. A failed download or pull is logged.
        /// </summary>
        private async void PullListFiles(string documentNumber)
        {
            try
            {
                // Files go to the data-files folder from the path manager, which is also where the
                // open step below builds its paths.
                var pathManager = global::Xamarin.Forms.DependencyService.Get<IPathManager>();
                var filesLocation = pathManager.GetPath(IPathManager.DataFilesPath);
                var fileService = new FileService();

                // The document number is the blob name used to build the request URI.
                var uri = App.BlobServiceClient.NewUri(documentNumber);

                var blobJsonString = await App.BlobServiceClient.GetBlobDataAsync(uri);
            
                // PullAsync receives the downloaded JSON and the queue folder; its progress
                // reports only go to debug output.
                await new DocumentFinderService(filesLocation, pathManager.BlobDocumentQueuesPath).PullAsync(documentNumber, blobJsonString, new System.Progress<AzureFileDownloadProgress>(report =>
                {
                    System.Diagnostics.Debug.WriteLine($"File={report.FileName ?? "unknown"}, Bytes={report.Bytes.FriendlyBytes()}");
                }));
            
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        // Reads the tracked-file record for this document after the pull has
                        // finished, so it reflects the files just written.
                        var azureFileJson = new AzureFileOrganiser(documentNumber).OpenAzureFileJson;

                        foreach (var track in azureFileJson.TrackedDocuments)
                        {
                            // Each blob key is decoded with the shared crypto key into metadata
                            // that gives the file's local name.
                            var fileMetadata = track.BlobKey.GetFileMetadata(CryptoEngine.Key);
                            var downloadPath = filesLocation + "/" + fileMetadata.FileFullName;

                            // Each open is queued separately on the main thread, so pages or
                            // messages follow in tracked-document order.
                            Device.BeginInvokeOnMainThread(() => { fileService.Open(downloadPath); });
                        }
                    });
            }
            catch (Exception ex)
            {
                // Only exceptions from the download and pull reach this handler; failures inside
                // the queued main-thread block are raised later, outside this try.
                Logger.LogError(ex);
            }
        }
    }
}
