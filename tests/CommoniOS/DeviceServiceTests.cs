/*
 * Exercises the iOS IDeviceService, resolved through DependencyService, against the simulated
 * device in TestHost and DeviceFacts. Connectivity tests flip Reachability.HostName and
 * DeviceFacts.NetworkAvailable. Mail tests write files under TestHost.Home, then let Composer pump
 * the queue and fetch the presented MFMailComposeViewController before checking recipients,
 * attachments and dismissal. The NetworkAvailable and MailAccountSet flags are set back after use
 * so later tests see them on.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MessageUI;
using Telbera.Common.DependencyService;
using Telbera.Common.iOS.Code;
using UIKit;
using Xamarin.Forms;
using Xunit;

namespace Telbera.Tests;

public class DeviceServiceTests
{
    readonly string _home = TestHost.Home;
    readonly IDeviceService _device = DependencyService.Get<IDeviceService>();

    [Fact]
    public void IsOnlineOnlyWhenTheHostResolves()
    {
        // IsOnline must follow the later HostName change, not a value fixed by Initialize.
        _device.Initialize();
        Assert.False(_device.IsOnline);
        Reachability.HostName = "localhost";
        Assert.True(_device.IsOnline);
    }

    [Fact]
    public void NetworkChangeReachesTheApp()
    {
        var changes = 0;
        _device.NetworkStatusChanged += (s, e) => changes++;
        _device.Initialize();
        Reachability.HostName = "localhost";
        Assert.True(_device.IsOnline);
        DeviceFacts.NetworkAvailable = false;
        TestHost.Run();
        // Restored before asserting so that a failure cannot leave the network off for later
        // tests.
        DeviceFacts.NetworkAvailable = true;
        Assert.Equal(1, changes);
    }

    [Fact]
    public void BundleVersionComesFromInfoPlist()
    {
        Assert.Equal("1.0", _device.BundleVersion);
    }

    [Theory]
    [InlineData("photo.png", "image/png")]
    [InlineData("photo", "image/")]
    [InlineData(null, null)]
    public void SendEmailPresentsMailUntilDone(string name, string mimeType)
    {
        _device.SendEmail("a@b.c", "Plan", "See photo", NewFile(name ?? "none.png", name != null));
        var mail = Composer();
        Assert.Equal(("a@b.c", "Plan", "See photo"), (mail.ToRecipients.Single(), mail.Subject, mail.MessageBody));
        Assert.Equal(name != null ? new[] { (mimeType, "photo") } : new (string, string)[0], mail.Attachments.Select(a => (a.MimeType, a.FileName)));
        AssertDismissedWhenFinished(mail);
    }

    [Fact]
    public void NoMailIsComposedWithoutAMailAccount()
    {
        DeviceFacts.MailAccountSet = false;
        try
        {
            _device.SendEmail("a@b.c", "Plan", "See photo", NewFile("photo.png", true));
            _device.SendEmailNew("a@b.c", "Plan", "Files", null);
        }
        finally
        {
            DeviceFacts.MailAccountSet = true;
        }

        TestHost.Run();
        Assert.IsNotType<MFMailComposeViewController>(UIApplication.SharedApplication.KeyWindow?.RootViewController?.PresentedViewController);
    }

    [Fact]
    public void SendEmailNewAttachesEachExistingFile()
    {
        // b.png is never written, so only a.jpeg should be attached, named without its extension.
        var files = new List<string> { NewFile("a.jpeg", true), NewFile("b.png", false) };
        _device.SendEmailNew("a@b.c", "Plan", "Files", files);
        var mail = Composer();
        var a = Assert.Single(mail.Attachments);
        Assert.Equal(("image/jpeg", "a"), (a.MimeType, a.FileName));
        AssertDismissedWhenFinished(mail);
    }

    [Fact]
    public void MakeCallOpensTelUrl()
    {
        Assert.Contains("[iOS] open URL: tel://+440123456789", TestHost.Printed(() => _device.MakeCall("+44 (0123) 456789")));
    }

    string NewFile(string name, bool exists)
    {
        var path = Path.Combine(_home, name);
        if (exists)
        {
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
        }

        return path;
    }

    static MFMailComposeViewController Composer()
    {
        // Presenting needs a key window with a root controller; Run then lets the queued
        // presentation happen before Presented is read.
        if (UIApplication.SharedApplication.KeyWindow == null)
        {
            new UIWindow { RootViewController = new UIViewController() }.MakeKeyAndVisible();
        }

        TestHost.Run();
        return Assert.IsType<MFMailComposeViewController>(TestHost.Presented());
    }

    static void AssertDismissedWhenFinished(MFMailComposeViewController mail)
    {
        // Simulates the user sending; the service is expected to dismiss the composer itself.
        mail.UserFinishes(MFMailComposeResult.Sent);
        Assert.Null(mail.PresentingViewController);
    }
}
