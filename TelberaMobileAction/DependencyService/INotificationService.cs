/*
 * Contract that initialises notifications, accepts a title, message and icon, and raises
 * NotificationReceived.
 */
using System;
using Xamarin.Forms;

namespace Telbera.MobileAction.DependencyService
{
    public interface INotificationService
    {
        event EventHandler NotificationReceived;

        void Initialize();

        void ReceiveNotification(string title, string message, ImageSource icon);
    }
}
