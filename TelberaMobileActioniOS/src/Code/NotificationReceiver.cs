/*
 * Handles notifications that arrive while the app is in the foreground: it adds one to the app
 * icon badge, then tells the system to still show each one with an alert and sound.
 */
using System;
using Telbera.MobileAction.iOS.Code;
using UIKit;
using UserNotifications;

namespace Telbera.MobileAction.iOS.Code
{
    public class NotificationReceiver : UNUserNotificationCenterDelegate
    {
        public override void WillPresentNotification(UNUserNotificationCenter center, UNNotification notification,
            Action<UNNotificationPresentationOptions> completionHandler)
        {
            UIApplication
                .SharedApplication.ApplicationIconBadgeNumber += 1;
            completionHandler(UNNotificationPresentationOptions.Alert | UNNotificationPresentationOptions.Sound);
        }
    }
}
