using System;
using Xamarin.Forms;

namespace Telbera.MobileAction.DependencyService
{
    /// <summary>
    /// One received notification, as raised by INotificationService.NotificationReceived.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public ImageSource Icon { get; set; }
    }
}
