/*
 * Tests app start-up and the AppDelegate lifecycle. The first test starts the app through
 * UIApplication.Main, and the others start it with AppHost.Launch. They then check what launch, a
 * new window, backgrounding, termination, foreground pushes and ADFS cache clearing do to the app.
 * The effects are read from shared singletons: App.Current, ProvidersManager.Instance,
 * Preferences, cookie storage, the notification centre and ServicePointManager. These keep their
 * state from test to test, and TestHost turns off parallel runs.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using Telbera.Cloud.Apps.Providers;
using Telbera.Common.ADFS;
using Telbera.MobileAction;
using Telbera.MobileAction.ContentPages;
using Telbera.MobileAction.DependencyService;
using Telbera.MobileAction.iOS;
using Telbera.MobileAction.iOS.Code;
using Foundation;
using UIKit;
using UserNotifications;
using WebKit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using Xunit;

namespace Telbera.Tests;

public class LaunchTests
{
    [Fact]
    public void MainLaunchesTheAppAndRegistersForNotifications()
    {
        // An empty reader on standard input makes any console read get end of input at once, so it
        // cannot block.
        Console.SetIn(new StringReader(""));
        // A zero-second run captures only what Main prints and a single pass of the loop.
        var printed = TestHost.Printed(() => UIApplication.Main(new string[0], null, "AppDelegate"), 0);

        Assert.IsType<MasterPage>(App.Current.MainPage);
        Assert.Contains("[iOS] showing Home", printed);
        Assert.IsType<NotificationReceiver>(UNUserNotificationCenter.Current.Delegate);
        // Authorization must be requested exactly twice.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(printed, @"\[iOS\] authorization asked: Badge, Sound, Alert").Count);
        // The device token must be exactly 64 lowercase hex characters.
        Assert.Matches("^[0-9a-f]{64}$", Xamarin.Forms.DependencyService.Get<IDeviceInstallationService>().Token);
        var validate = ServicePointManager.ServerCertificateValidationCallback;
        // The installed callback accepts a certificate only when there are no SSL policy errors,
        // so a name mismatch is rejected.
        Assert.True(validate(null, null, null, SslPolicyErrors.None));
        Assert.False(validate(null, null, null, SslPolicyErrors.RemoteCertificateNameMismatch));
    }

    [Fact]
    public void ASecondWindowOnlyReloadsTheApp()
    {
        var appDelegate = AppHost.Launch();
        var first = App.Current;
        ServicePointManager.ServerCertificateValidationCallback = null;

        appDelegate.Window = new UIWindow();

        Assert.NotSame(first, App.Current);
        Assert.Null(ServicePointManager.ServerCertificateValidationCallback);
    }

    [Fact]
    public void StyleIdBecomesTheNativeAccessibilityIdentifier()
    {
        AppHost.Launch();

        Assert.Equal("Title", Platform.CreateRenderer(new Label { StyleId = "Title" }).NativeView.AccessibilityIdentifier);
        // A StyleId that is only whitespace gives no accessibility identifier.
        Assert.Null(Platform.CreateRenderer(new Label { StyleId = " " }).NativeView.AccessibilityIdentifier);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LeavingSignsOutASecondLaterAndEndsTheBackgroundTask(bool terminate)
    {
        var appDelegate = AppHost.Launch();
        var application = UIApplication.SharedApplication;
        // A signed-in user and a session cookie make the later sign-out visible in the asserts.
        ProvidersManager.Instance.AddSettingAsync(Constants.ADFSUser, "anna").Wait();
        NSHttpCookieStorage.SharedStorage.SetCookie(new NSHttpCookie("session", "1", "/", "login.telbera.com"));

        if (terminate)
        {
            appDelegate.WillTerminate(application);
        }
        else
        {
            appDelegate.DidEnterBackground(application);
        }

        // Half a second is not enough for the sign-out: the flags are already set, but the user is
        // still logged in.
        TestHost.Run(0.5);
        Assert.True(Preferences.Get(Constants.IsDisableEventTrigger, false));
        Assert.False(Preferences.Get(Constants.IsEnableTripTracking, true));
        Assert.False(Preferences.Get(Constants.IsRunEventTrigger, true));
        Assert.True(Preferences.Get(Constants.IsHandleLogout, false));
        Assert.True(ProvidersManager.Instance.IsLoggedInAsync().Result);

        // Waits up to five seconds for the background task to end, capturing what that prints.
        var printed = TestHost.Printed(() => TestHost.RunUntil(() => application.BackgroundTaskCount == 0), 0);
        Assert.False(ProvidersManager.Instance.IsLoggedInAsync().Result);
        Assert.Empty(NSHttpCookieStorage.SharedStorage.Cookies);
        Assert.Equal(0, application.BackgroundTaskCount);
        Assert.Contains("ended", printed);
    }

    [Fact]
    public void APushInTheForegroundRaisesTheBadgeAndShowsAlertAndSound()
    {
        AppHost.Launch();
        var application = UIApplication.SharedApplication;
        // Starting at 3, one foreground notification should raise the badge to 4.
        application.ApplicationIconBadgeNumber = 3;
        UNNotificationPresentationOptions shown = UNNotificationPresentationOptions.None;

        // The completion handler stores the presentation options that the delegate chooses.
        UNUserNotificationCenter.Current.Delegate.WillPresentNotification(UNUserNotificationCenter.Current, new UNNotification(), options => shown = options);

        Assert.Equal(4, (int)application.ApplicationIconBadgeNumber);
        Assert.Equal(UNNotificationPresentationOptions.Alert | UNNotificationPresentationOptions.Sound, shown);
    }

    [Fact]
    public void ClearingTheADFSCacheEmptiesTheUserTheTokensAndTheWebLogin()
    {
        ProvidersManager.Instance.AddSettingAsync(Constants.ADFSUser, "anna").Wait();
        var tokensCleared = false;
        AdfsSignIn.Instance.TokenCache.AfterAccess = args => tokensCleared |= args.TokenCache.HasStateChanged;
        NSHttpCookieStorage.SharedStorage.SetCookie(new NSHttpCookie("session", "1", "/", "login.telbera.com"));
        // Loading the login page creates website data for the clearing to remove.
        new WKWebView(CoreGraphics.CGRect.Empty, new WKWebViewConfiguration()).LoadRequest(new NSUrlRequest(new NSUrl("https://login.telbera.com/adfs")));

        new Settings().ClearAdfsCache();
        Xamarin.Forms.DependencyService.Get<IAdalAuthenticator>().ClearADFS();
        // The run loop runs so the web data and cookie removal can finish before the asserts.
        TestHost.Run();

        AdfsSignIn.Instance.TokenCache.AfterAccess = null;
        // After clearing, the stored ADFS user name reads as an empty string.
        Assert.Equal("", ProvidersManager.Instance.GetADFSUserNameAsync().Result);
        Assert.True(tokensCleared);
        Assert.True(NSUserDefaults.StandardUserDefaults.BoolForKey("IsADFSCacheClear"));
        Assert.Empty(NSHttpCookieStorage.SharedStorage.Cookies);
        WKWebsiteDataStore.DefaultDataStore.FetchDataRecordsOfTypes(WKWebsiteDataStore.AllWebsiteDataTypes, records => Assert.Empty(records));
    }
}
