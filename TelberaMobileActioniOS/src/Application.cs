/*
 * Starts the iOS app and hosts the Xamarin.Forms application in an AppDelegate that also handles
 * push notifications and logout when the app leaves the foreground. Main hands control to UIKit
 * with the registered AppDelegate, and the Window setter does one-time setup and then loads
 * MobileAction.App. Remote and local notifications pass through ProcessNotificationActions, which
 * decrypts the "data" payload and hands the resulting action to a lazily resolved action service.
 * The APNs device token is stored on the installation service before the registration service is
 * asked to register the device. Going to the background or terminating sets logout-related
 * preferences and runs a cloud logout inside a UIKit background task.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net;
using System.Net.Security;
using System.Text;
using System;
using Telbera.Common.Controls;
using Telbera.Common.iOS;
using Telbera.Common.Interfaces;
using Telbera.Common.Logger;
using Telbera.Common.Models;
using Telbera.MobileAction.Controls;
using Telbera.MobileAction.DependencyService;
using Telbera.MobileAction.iOS.DependencyService;
using Telbera.MobileAction.iOS.Helpers;
using Telbera.MobileAction.iOS.Renderers;
using Foundation;
using Newtonsoft.Json;
using UIKit;
using UserNotifications;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
namespace Telbera.MobileAction.iOS {
    public class Application {
        static void Main (string [] args)
        {
            // The delegate class is named by string, so "AppDelegate" must match the Register
            // attribute on AppDelegate below; null keeps the default UIApplication class.
            UIApplication.Main (args, null, "AppDelegate");
        }
    }
    [Register ("AppDelegate")]
    public partial class AppDelegate : FormsApplicationDelegate {
        /// <summary>
        /// Token for the NSUserDefaults change observer, kept so that a later first-load pass can
        /// remove the old registration before adding a new one.
        /// </summary>
        NSObject observer;
        private UIWindow _window;
        /// <summary>
        /// Its time of day, less two minutes, is compared with the current time of day when the app
        /// goes to the background or terminates.
        /// </summary>
        private readonly DateTime _startedTime;
        /// <summary>
        /// Backing fields for the lazily resolved service properties below; each stays null until
        /// its property is first read.
        /// </summary>
        private IPushNotificationActionService _notificationActionService;
        private INotificationRegistrationService _notificationRegistrationService;
        private IDeviceInstallationService _deviceInstallationService;
        /// <summary>
        /// Each assignment loads a new MobileAction.App, while the block guarded by FirstLoad runs
        /// only while FirstLoad is true and clears it at the end.
        /// </summary>
        public override UIWindow Window {
            set {
                if (FirstLoad) {
                    // Removes an earlier observer so that a defaults change is not delivered to
                    // DefaultsChanged twice.
                    if (observer != null) {
                        NSNotificationCenter.DefaultCenter.RemoveObserver (observer);
                    }
                    observer = NSNotificationCenter.DefaultCenter.AddObserver (
                        NSUserDefaults.DidChangeNotification,
                        DefaultsChanged);
                    // Applies process-wide to connections that go through ServicePointManager: a
                    // server certificate is accepted only when there are no SSL policy errors, so
                    // a name mismatch or an untrusted chain rejects it.
                    ServicePointManager.ServerCertificateValidationCallback =
                        (sender, certificate, chain, errors) => errors == SslPolicyErrors.None;
                    // Copies each Forms view's non-blank StyleId onto its native view's
                    // AccessibilityIdentifier; a blank StyleId leaves the native identifier as it
                    // was.
                    Xamarin.Forms.Forms.ViewInitialized +=
                        (sender, args) => {
                            if (!string.IsNullOrWhiteSpace (args.View.StyleId)) {
                                args.NativeView.AccessibilityIdentifier = args.View.StyleId;
                            }
                        };
                    FirstLoad = false;
                }
                LoadApplication (new MobileAction.App ());
            }
        }
        /// <summary>
        /// Resolved on first use and then cached; if the resolver returns null the field stays
        /// null, the next read resolves again, and ProcessNotificationActions returns early.
        /// </summary>
        private IPushNotificationActionService NotificationActionService =>
        _notificationActionService ?? (_notificationActionService = Resolver.Resolve<IPushNotificationActionService> ());
        private INotificationRegistrationService NotificationRegistrationService {
            get {
                return _notificationRegistrationService ?? (_notificationRegistrationService =
                                Resolver.Resolve<INotificationRegistrationService> ());
            }
        }
        /// <summary>
        /// Same caching as above, but the resolver is also given a factory that constructs the iOS
        /// DeviceInstallationService.
        /// </summary>
        private IDeviceInstallationService DeviceInstallationService {
            get {
                return _deviceInstallationService ?? (_deviceInstallationService =
                                DependencyResolver.Resolve<IDeviceInstallationService> (() => new DeviceInstallationService ()));
            }
        }
        public override void DidEnterBackground (UIApplication application)
        {
            base.DidEnterBackground (application);
            // Keeps an exception in the time check or in starting the task from escaping the UIKit
            // callback; exceptions thrown inside the started task are not caught here.
            try {
                var time = DateTime.Now.TimeOfDay;
                var startingTime = _startedTime.TimeOfDay;
                // Compare gives 1 only when the current time of day is later than the start time
                // of day minus two minutes: started 10:00 and now 10:05 is compared with 09:58 and
                // gives 1, while now 09:57 gives -1 and nothing happens.
                int result = TimeSpan.Compare (time, startingTime.Add (new TimeSpan (0, -2, 0)));
                if (result is 1) {
                    // Asks iOS for extra running time so the logout can continue after the app
                    // leaves the foreground; the expiration handler is empty.
                    var taskID = application.BeginBackgroundTask (() => { });
                    Task.Factory.StartNew (() => {
                        // The preferences are written before the one-second pause and the logout
                        // call, so they are already in place when PerformCloudLogout runs.
                        Preferences.Set (Constants.IsDisableEventTrigger, true);
                        Preferences.Set (Constants.IsEnableTripTracking, false);
                        Preferences.Set (Constants.IsRunEventTrigger, false);
                        Preferences.Set (Constants.IsHandleLogout, true);
                        Thread.Sleep (1000);
                        MobileAction.App.PerformCloudLogout (App.DependencyResolver.Resolve ().OfflineCloudPortableSignout);
                    }).ContinueWith ((task) => {
                        application.EndBackgroundTask (taskID);
                    }, TaskScheduler.FromCurrentSynchronizationContext ());
                }
            }
            catch (System.Exception ex) {
                Logger.LogError (ex);
            }
        }
        /// <summary>
        /// Same time check and logout sequence as DidEnterBackground, but without the surrounding
        /// try/catch.
        /// </summary>
        public override void WillTerminate (UIApplication application)
        {
            base.WillTerminate (application);
            var time = DateTime.Now.TimeOfDay;
            var startingTime = _startedTime.TimeOfDay;
            int result = TimeSpan.Compare (time, startingTime.Add (new TimeSpan (0, -2, 0)));
            if (result is 1) {
                var taskID = application.BeginBackgroundTask (() => { });
                Task.Factory.StartNew (() => {
                    Preferences.Set (Constants.IsDisableEventTrigger, true);
                    Preferences.Set (Constants.IsEnableTripTracking, false);
                    Preferences.Set (Constants.IsHandleLogout, true);
                    Preferences.Set (Constants.IsRunEventTrigger, false);
                    Thread.Sleep (1000);
                    MobileAction.App.PerformCloudLogout (App.DependencyResolver.Resolve ().OfflineCloudPortableSignout);
                }).ContinueWith ((task) => {
                    application.EndBackgroundTask (taskID);
                }, TaskScheduler.FromCurrentSynchronizationContext ());
            }
        }
        void DefaultsChanged (NSNotification obj)
        {
        }
        /// <summary>
        /// Common handler for remote and local notifications; a failure in Base64 decoding,
        /// decryption or JSON parsing is logged and the notification is dropped.
        /// </summary>
        void ProcessNotificationActions (NSDictionary userInfo)
        {
            try {
                // Returns without doing anything when there is no payload or no action service
                // could be resolved.
                if (userInfo == null || NotificationActionService == null)
                    return;
                // The encrypted action is read from the "data" key, and a payload without that key
                // is ignored.
                var body = userInfo.ValueForKeyPath (new NSString ("data"));
                // The AES key is the UTF-8 text of the Base64-decoded AppId.Key.
                var key = Encoding.UTF8.GetString (Convert.FromBase64String (AppId.Key));
                if (body is null)
                    return;
                // The payload text is decrypted with AESDecrypt and then deserialized as JSON into
                // a PushNotificationActionModel for the action service.
                var decrypted = body.ToString ().AESDecrypt (key);
                var action = JsonConvert.DeserializeObject<PushNotificationActionModel> (decrypted);
                NotificationActionService.ProcessNotificationAction (action);
            }
            catch (Exception ex) {
                Logger.LogError (ex);
            }
        }
        /// <summary>
        /// Remote notifications received through this callback go straight to the
        /// decrypt-and-dispatch path.
        /// </summary>
        public override void ReceivedRemoteNotification (UIApplication application, NSDictionary userInfo)
        {
            ProcessNotificationActions (userInfo);
        }
        public override void RegisteredForRemoteNotifications (UIApplication application, NSData deviceToken)
        {
            // The token's bytes as lower-case hex, so bytes AB 12 CD 34 become "ab12cd34".
            var token = Convert.ToHexString (deviceToken.ToArray ()).ToLowerInvariant ();
            // The token is set before RegisterDevice is called, so the registration sees the
            // current token.
            DeviceInstallationService.Token = token;
            NotificationRegistrationService.RegisterDevice ();
        }
        public override void FailedToRegisterForRemoteNotifications (UIApplication application, NSError error)
        {
            // A registration failure is only logged; no retry is made here.
            Logger.LogError (string.Format ("Error registering push notifications: {0}", error.ToString ()));
        }
        /// <summary>
        /// Declared async void, so UIKit does not await it; completionHandler is the only
        /// completion signal and is called only after the login and data-load wait below.
        /// </summary>
        public async override void DidReceiveRemoteNotification (UIApplication application,
            NSDictionary userInfo, Action<UIBackgroundFetchResult> completionHandler)
        {
            var notificationAlert = string.Empty;
            var notificationContent = NotificationHelper.GetPushNotificationContent (userInfo);
            if (notificationContent is not null) {
                // A title "A" and body "B" give "A:B"; without content the alert stays empty and
                // no local notification is scheduled.
                notificationAlert = notificationContent.title + ":" + notificationContent.body;
            }
            string silentPushState = "";
            // aps.content-available is read as an integer string: "1" marks a silent push, a
            // missing key leaves the state empty, and a value that is not a number becomes "0".
            using var aps = userInfo.ObjectForKey (new NSString ("aps")) as NSDictionary;
            if (aps is not null) {
                using var silentPushNSObj = aps.ObjectForKey (new NSString ("content-available"));
                if (silentPushNSObj is not null) {
                    silentPushState = (silentPushNSObj as NSNumber ?? new NSNumber (0)).Int32Value.ToString ();
                }
            }
            // CommandType "push" and a false IsRunEventTrigger hold while the payload is processed
            // and data loads; IsRunEventTrigger is set back to true before completion is reported.
            Preferences.Set (Constants.CommandType, "push");
            Preferences.Set (Constants.IsRunEventTrigger, false);
            ProcessNotificationActions (userInfo);
            var notificationFlag = false;
            var isLoggedIn = await App.DependencyResolver.Resolve ().IsLoggedInAsync ();
            bool isAllDataLoaded = false;
            // When not logged in it waits a fixed 10 seconds; when logged in it polls
            // IsAllDataLoaded every 500 ms until the value reads true, and a missing key counts as
            // false, so the loop keeps waiting.
            if (!isLoggedIn) {
                await Task.Delay (10000);
            }
            else {
                bool dataLoadedStatus = Preferences.Contains (Constants.IsAllDataLoaded);
                if (dataLoadedStatus) {
                    isAllDataLoaded = Convert.ToBoolean (Preferences.Get (Constants.IsAllDataLoaded, string.Empty));
                }
                while (!isAllDataLoaded) {
                    Logger.LogInfo ("POST data is being synced...");
                    await Task.Delay (500);
                    isAllDataLoaded = Convert.ToBoolean (Preferences.Get (Constants.IsAllDataLoaded, bool.FalseString));
                    notificationFlag = false;
                }
            }
            Preferences.Set (Constants.IsRunEventTrigger, true);
            // Always reported as NewData, whatever the payload contained.
            completionHandler (UIBackgroundFetchResult.NewData);
            // Returns here when there was no title or body content, so no local notification is
            // scheduled.
            if (string.IsNullOrWhiteSpace (notificationAlert)) {
                return;
            }
            // A silent push schedules a fixed-text local notification one second from now, and
            // CancelAllLocalNotifications first removes any pending ones so only the new one
            // remains.
            if (silentPushState.Equals ("1")) {
                var localNotification = new UILocalNotification ();
                localNotification.FireDate = NSDate.FromTimeIntervalSinceNow (1);
                localNotification.AlertTitle = "MobileAction Loaded";
                localNotification.AlertBody = "New data has been loaded in to the MobileAction Application.  Please proceed to \"Smart Plan\" page for addition details.";
                localNotification.TimeZone = NSTimeZone.DefaultTimeZone;
                localNotification.SoundName = UILocalNotification.DefaultSoundName;
                UIApplication.SharedApplication.CancelAllLocalNotifications ();
                UIApplication.SharedApplication.ScheduleLocalNotification (localNotification);
            }
            else if (notificationFlag) {
                var localNotification = new UILocalNotification ();
                localNotification.FireDate = NSDate.FromTimeIntervalSinceNow (1);
                localNotification.AlertTitle = "MobileAction Loaded";
                localNotification.AlertBody = notificationAlert;
                localNotification.TimeZone = NSTimeZone.DefaultTimeZone;
                localNotification.SoundName = UILocalNotification.DefaultSoundName;
                UIApplication.SharedApplication.CancelAllLocalNotifications ();
                UIApplication.SharedApplication.ScheduleLocalNotification (localNotification);
            }
            // Clears the command type that was set at the start of the handler.
            Preferences.Set (Constants.CommandType, "");
        }
        /// <summary>
        /// Local notifications take the same decrypt-and-dispatch path as remote ones.
        /// </summary>
        public override void ReceivedLocalNotification (UIApplication application, UILocalNotification notification)
        {
            ProcessNotificationActions (notification.UserInfo);
        }
        /// <summary>
        /// Requests alert, sound and badge permission, on iOS 10 and later through
        /// UNUserNotificationCenter with OnAuthorizationCompleted as the callback, and on earlier
        /// versions by registering UIUserNotificationSettings with no action categories.
        /// </summary>
        void RegisterForRemoteNotifications ()
        {
            if (UIDevice.CurrentDevice.CheckSystemVersion (10, 0))
            {
                UNUserNotificationCenter.Current.RequestAuthorization (
                    UNAuthorizationOptions.Alert | UNAuthorizationOptions.Sound | UNAuthorizationOptions.Badge,
                    OnAuthorizationCompleted);
            }
            else
            {
                var settings = UIUserNotificationSettings.GetSettingsForTypes (
                    UIUserNotificationType.Alert
                    | UIUserNotificationType.Badge
                    | UIUserNotificationType.Sound,
                    new NSSet (new string [] { }));
                UIApplication.SharedApplication.RegisterUserNotificationSettings (settings);
            }
        }
    }
}
