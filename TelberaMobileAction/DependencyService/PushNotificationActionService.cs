using Telbera.Common.Models;

[assembly: Xamarin.Forms.Dependency(typeof(Telbera.MobileAction.DependencyService.PushNotificationActionService))]
namespace Telbera.MobileAction.DependencyService
{
    /// <summary>
    /// Hands a decrypted push action to the notification service as a received notification.
    /// </summary>
    public class PushNotificationActionService : IPushNotificationActionService
    {
        public void ProcessNotificationAction(PushNotificationActionModel action)
        {
            Xamarin.Forms.DependencyService.Get<INotificationService>().ReceiveNotification(action.Title, action.Message, null);
        }
    }
}
