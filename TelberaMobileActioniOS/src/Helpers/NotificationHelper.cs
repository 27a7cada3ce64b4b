using Foundation;

namespace Telbera.MobileAction.iOS.Helpers
{
    /// <summary>
    /// The alert of a push: aps.alert as a dictionary of title and body, or as plain body text.
    /// </summary>
    public class JsonPushNotificationContent
    {
        public string title { get; set; }

        public string body { get; set; }
    }

    public static class NotificationHelper
    {
        /// <summary>
        /// Null when the payload has no aps.alert.
        /// </summary>
        public static JsonPushNotificationContent GetPushNotificationContent(NSDictionary userInfo)
        {
            var aps = userInfo?.ObjectForKey(new NSString("aps")) as NSDictionary;
            var alert = aps?.ObjectForKey(new NSString("alert"));
            if (alert is NSDictionary alertDictionary)
            {
                return new JsonPushNotificationContent
                {
                    title = alertDictionary.ObjectForKey(new NSString("title"))?.ToString(),
                    body = alertDictionary.ObjectForKey(new NSString("body"))?.ToString(),
                };
            }

            return alert is null ? null : new JsonPushNotificationContent { body = alert.ToString() };
        }
    }
}
