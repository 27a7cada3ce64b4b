using System;
using Telbera.CloudSync.Common.CloudPersistence;
using Telbera.MobileAction.iOS.Code;
using Foundation;
using UIKit;
using UserNotifications;
using Xamarin.Forms;

namespace Telbera.MobileAction.iOS
{
    public partial class AppDelegate
    {
        /// <summary>
        /// True until the first Window assignment has run the one-time setup.
        /// </summary>
        private bool FirstLoad { get; set; } = true;

        /// <summary>
        /// UIKit creates the delegate and sets its Window before FinishedLaunching, so Forms is
        /// initialised here.
        /// </summary>
        public AppDelegate()
        {
            _startedTime = DateTime.Now;
            Forms.Init();
        }

        public override bool FinishedLaunching(UIApplication app, NSDictionary options)
        {
            var cloudBaseUrl = NSBundle.MainBundle.InfoDictionary[new NSString(Constants.CloudBaseUrl)].ToString();
            MobileAction.App.BlobServiceClient = new BlobServiceClient(new Uri(cloudBaseUrl));
            UNUserNotificationCenter.Current.Delegate = new NotificationReceiver();
            RegisterForRemoteNotifications();
            return base.FinishedLaunching(app, options);
        }

        /// <summary>
        /// Registers with APNs once the user has allowed notifications.
        /// </summary>
        void OnAuthorizationCompleted(bool granted, NSError error)
        {
            if (granted)
            {
                Device.BeginInvokeOnMainThread(UIApplication.SharedApplication.RegisterForRemoteNotifications);
            }
        }
    }
}
