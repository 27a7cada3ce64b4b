/*
 * Contract that handles one PushNotificationActionModel taken from a push notification.
 */
using Telbera.Common.Models;

namespace Telbera.MobileAction.DependencyService
{
    public interface IPushNotificationActionService
    {
        void ProcessNotificationAction(PushNotificationActionModel action);
    }
}
