/*
 * Turns UIKit keyboard show and hide notifications into KeyboardChanged events that carry whether
 * the keyboard will be visible and its height. The constructor subscribes to both notifications,
 * so events flow from creation on.
 */
using System;
using Telbera.Common.DependencyService;
using Telbera.Common.iOS.DependencyService;
using Foundation;
using UIKit;
using Xamarin.Forms;

[assembly: Dependency(typeof(KeyboardHelper))]
namespace Telbera.Common.iOS.DependencyService
{
    public class KeyboardHelper : IKeyboardHelper
    {
        public event EventHandler<KeyboardHelperEventArgs> KeyboardChanged;

        public KeyboardHelper()
        {
            NSNotificationCenter.DefaultCenter.AddObserver(UIKeyboard.WillShowNotification, OnKeyboardNotification);
            NSNotificationCenter.DefaultCenter.AddObserver(UIKeyboard.WillHideNotification, OnKeyboardNotification);
        }

        private void OnKeyboardNotification(NSNotification notification)
        {
            if (KeyboardChanged == null) return;

            var willBeVisible = notification.Name == UIKeyboard.WillShowNotification;
            // Showing reports the end frame, the keyboard's final size; hiding reports the begin
            // frame, the size it had before leaving.
            var keyboardFrame = willBeVisible
                ? UIKeyboard.FrameEndFromNotification(notification)
                : UIKeyboard.FrameBeginFromNotification(notification);
            var info = new KeyboardHelperEventArgs(willBeVisible, (float)keyboardFrame.Height);

            KeyboardChanged(this, info);
        }
    }
}
