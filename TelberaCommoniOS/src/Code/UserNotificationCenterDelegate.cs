using System;
using Foundation;
using UIKit;
using UserNotifications;

namespace Telbera.Common.iOS.Code
{
    /// <summary>
    /// Lets notifications show as alerts while the app is in the foreground instead of being
    /// suppressed.
    /// </summary>
    public class UserNotificationCenterDelegate : UNUserNotificationCenterDelegate
    {
        public override void WillPresentNotification(UNUserNotificationCenter center, UNNotification notification, Action<UNNotificationPresentationOptions> completionHandler)
        {
            // Do something with the notification
            Console.WriteLine("Notification payload {0}", notification.Request.Content.UserInfo);
            // Tell system to display the notification anyway or use
            // `None` to say we have handled the display locally.
            completionHandler(UNNotificationPresentationOptions.Alert);
        }
    }
}
