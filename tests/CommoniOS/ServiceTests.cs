/*
 * Tests the smaller iOS services: keyboard events, locale, settings, Quick Look preview data and
 * the notification delegate. PostKeyboard builds begin and end frames and posts keyboard
 * notifications straight to the default NSNotificationCenter. The helper's events are collected in
 * order. The locale identifier and the current cultures are saved first and restored in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CoreGraphics;
using Foundation;
using QuickLook;
using Telbera.Common.DependencyService;
using Telbera.Common.iOS.Code;
using UIKit;
using UserNotifications;
using Xamarin.Forms;
using Xunit;

namespace Telbera.Tests;

public class ServiceTests
{
    readonly string _home = TestHost.Home;

    [Fact]
    public void KeyboardHelperReportsShowAndHide()
    {
        var helper = DependencyService.Get<IKeyboardHelper>();
        var seen = new List<(bool, float)>();
        EventHandler<KeyboardHelperEventArgs> handler = (s, e) => seen.Add((e.IsVisible, e.Height));
        helper.KeyboardChanged += handler;
        // Show grows from 216 to 291 and hide shrinks back; 291 is expected both times, so the
        // hide event should carry the begin frame's height, not the end frame's 216.
        PostKeyboard(UIKeyboard.WillShowNotification, 216, 291);
        PostKeyboard(UIKeyboard.WillHideNotification, 291, 216);
        // Removed before asserting so that the shared helper keeps no handler from this test.
        helper.KeyboardChanged -= handler;
        Assert.Equal(new[] { (true, 291f), (false, 291f) }, seen);
    }

    [Fact]
    public void LocaleServiceSetsTheSystemCulture()
    {
        var locale = DependencyService.Get<ILocaleService>();
        var (identifier, culture, uiCulture) = (DeviceFacts.LocaleIdentifier, CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        try
        {
            DeviceFacts.LocaleIdentifier = "en_GB";
            locale.SetCultureInfo(locale.SystemCulture);
            // The iOS identifier en_GB should map to the .NET culture name en-GB for both
            // cultures.
            Assert.Equal(("en-GB", "en-GB"), (CultureInfo.CurrentCulture.Name, CultureInfo.CurrentUICulture.Name));
        }
        finally
        {
            (DeviceFacts.LocaleIdentifier, CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = (identifier, culture, uiCulture);
        }
    }

    [Fact]
    public void SettingsServiceGivesOsAndSaves()
    {
        var settings = DependencyService.Get<ISettingsService>();
        settings.SaveSettings(new Dictionary<string, string> { ["server"] = "s1", ["user"] = "u1" });
        var defaults = NSUserDefaults.StandardUserDefaults;
        Assert.Equal(("s1", "u1"), (defaults.StringForKey("server"), defaults.StringForKey("user")));
        Assert.Equal("iOS 15.0", settings.OsVersion);
    }

    [Fact]
    public void PreviewControllerGetsItsOneItem()
    {
        var path = Path.Combine(_home, "report.pdf");
        var preview = new QLPreviewController { DataSource = new PreviewControllerDataSource(new QlPreviewItemFileSystem("report", path)) };
        // report.pdf is never written; only the path is expected back, as the item's URL.
        Assert.Equal(1, (int)preview.DataSource.PreviewItemCount(preview));
        Assert.Equal(("report", path), (preview.CurrentPreviewItem.ItemTitle, preview.CurrentPreviewItem.ItemUrl.Path));
    }

    [Fact]
    public void NotificationDelegateShowsAlerts()
    {
        // Only iOS makes notifications: fill one in by reflection.
        var notification = new UNNotification();
        // Request and Content are filled in so the delegate finds a complete notification.
        typeof(UNNotification).GetProperty("Request").SetValue(notification, new UNNotificationRequest());
        typeof(UNNotificationRequest).GetProperty("Content").SetValue(notification.Request, new UNNotificationContent());
        var options = UNNotificationPresentationOptions.None;
        // Options start at None, so Alert shows that the completion handler was called with it.
        new UserNotificationCenterDelegate().WillPresentNotification(UNUserNotificationCenter.Current, notification, o => options = o);
        Assert.Equal(UNNotificationPresentationOptions.Alert, options);
    }

    static void PostKeyboard(NSString name, int begin, int end)
    {
        // Each frame sits at the bottom edge, y 844: a 216-high frame starts at y 628 and a
        // 291-high one at y 553.
        var frames = new NSObject[] { NSValue.FromCGRect(new CGRect(0, 844 - begin, 390, begin)), NSValue.FromCGRect(new CGRect(0, 844 - end, 390, end)) };
        var keys = new NSObject[] { UIKeyboard.FrameBeginUserInfoKey, UIKeyboard.FrameEndUserInfoKey };
        NSNotificationCenter.DefaultCenter.PostNotificationName(name, null, NSDictionary.FromObjectsAndKeys(frames, keys));
    }
}
