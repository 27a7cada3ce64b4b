/*
 * Runs the iOS app against a local Cloud in each test and checks the push path end to end: device
 * registration reaching the cloud, encrypted and bad push payloads, background fetches that wait
 * for data, notifications that open pages, and document notifications that download and track
 * files. Most assertions read the text returned by TestHost.Printed or app preferences. xUnit
 * builds a new instance for each test, so every test gets its own Cloud, disposed afterwards.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Telbera.Cloud.Apps.Providers;
using Telbera.CloudSync.Common.CloudPersistence;
using Telbera.MobileAction;
using Telbera.MobileAction.ContentPages;
using Telbera.MobileAction.DependencyService;
using Telbera.MobileAction.LocalData.FileSystem;
using Telbera.MobileAction.iOS;
using UIKit;
using Xamarin.Essentials;
using Xunit;

namespace Telbera.Tests;

public class PushTests : System.IDisposable
{
    readonly UIApplication _application = UIApplication.SharedApplication;
    readonly Cloud _cloud = new Cloud();

    static INotificationService NotificationService => Xamarin.Forms.DependencyService.Get<INotificationService>();

    [Fact]
    public void TheDeviceInstallationReachesTheCloud()
    {
        AppHost.Launch(_cloud.Uri);
        var installation = Xamarin.Forms.DependencyService.Get<IDeviceInstallationService>();
        // The stored file is named by the installation token; "none" keeps Path.Combine from
        // getting null before a token exists.
        string Stored() => Path.Combine(_cloud.Folder, "installations", installation.Token ?? "none");

        TestHost.RunUntil(() => File.Exists(Stored()));
        // The test runs one more step after the file appears; a single file then shows that the
        // registration was not stored twice under another name.
        TestHost.Run(1);

        Assert.Contains("\"platform\":\"apns\"", File.ReadAllText(Stored()));
        Assert.Single(Directory.GetFiles(Path.GetDirectoryName(Stored())));
    }

    [Fact]
    public void AnEncryptedPushActionReachesTheNotificationService()
    {
        var appDelegate = AppHost.Launch(_cloud.Uri);
        // The payload is encrypted with PushKey, and the flag is cleared first so the assertion
        // proves that the push set it.
        var data = AppHost.Encrypt("{\"Title\":\"Plan\",\"Message\":\"Read Notification\"}", AppHost.PushKey);
        App.NotificationRequest = false;

        var printed = TestHost.Printed(() => appDelegate.ReceivedRemoteNotification(_application, AppHost.Dict("data", data)));

        Assert.True(App.NotificationRequest);
        Assert.Contains("local notification scheduled: title=Plan, body=Read Notification", printed);
    }

    [Fact]
    public void APushWithoutGoodDataChangesNothingAndABadOneIsLogged()
    {
        var appDelegate = AppHost.Launch(_cloud.Uri);

        // A payload without a data key prints nothing, while an unencrypted data value logs an
        // error and schedules no notification.
        var withoutData = TestHost.Printed(() => appDelegate.ReceivedRemoteNotification(_application, AppHost.Dict("aps", AppHost.Dict())));
        var badData = TestHost.Printed(() => appDelegate.ReceivedRemoteNotification(_application, AppHost.Dict("data", "not encrypted")));

        Assert.Equal("", withoutData);
        Assert.Contains("[Error]", badData);
        Assert.DoesNotContain("scheduled", badData);
    }

    [Theory]
    [InlineData("False")]
    [InlineData(null)]
    public void ALoggedInRemoteNotificationWaitsForTheDataThenAnnouncesIt(string dataLoaded)
    {
        var appDelegate = AppHost.Launch(_cloud.Uri);
        ProvidersManager.Instance.AddSettingAsync(Constants.ADFSUser, "anna").Wait();
        Preferences.Set(Constants.IsAllDataLoaded, dataLoaded);
        var alert = AppHost.Dict("title", "Plan", "body", "Updated");
        UIBackgroundFetchResult? fetched = null;

        // While data is not loaded, the command is marked "push" and the completion handler is
        // held back. Setting the flag lets it finish with NewData, announce the load, clear the
        // command and set the event trigger.
        appDelegate.DidReceiveRemoteNotification(_application, AppHost.Dict("aps", AppHost.Dict("alert", alert, "content-available", 1)), result => fetched = result);
        TestHost.Run(1);
        Assert.Equal("push", Preferences.Get(Constants.CommandType, ""));
        Assert.Null(fetched);
        Preferences.Set(Constants.IsAllDataLoaded, "True");
        var printed = TestHost.Printed(() => TestHost.RunUntil(() => fetched != null));

        Assert.Contains("scheduled: title=MobileAction Loaded, body=New data has been loaded", printed);
        Assert.Equal(UIBackgroundFetchResult.NewData, fetched);
        Assert.Equal("", Preferences.Get(Constants.CommandType, null));
        Assert.True(Preferences.Get(Constants.IsRunEventTrigger, false));
    }

    [Fact]
    public void ALoggedOutRemoteNotificationWithoutAlertWaitsTenSecondsAndKeepsTheCommand()
    {
        var appDelegate = AppHost.Launch(_cloud.Uri);
        ProvidersManager.Instance.OfflineCloudPortableSignout();

        // Logged out and without an alert: nine steps in, the trigger is still unset. It is set
        // only later, the command stays "push" and nothing is scheduled.
        appDelegate.DidReceiveRemoteNotification(_application, AppHost.Dict("aps", AppHost.Dict("content-available", 1)), result => { });
        TestHost.Run(9);
        Assert.False(Preferences.Get(Constants.IsRunEventTrigger, true));
        var printed = TestHost.Printed(() => TestHost.RunUntil(() => Preferences.Get(Constants.IsRunEventTrigger, false)), 0);

        Assert.True(Preferences.Get(Constants.IsRunEventTrigger, false));
        Assert.Equal("push", Preferences.Get(Constants.CommandType, ""));
        Assert.DoesNotContain("scheduled", printed);
    }

    [Theory]
    [InlineData("AppServiceMobileAction", "Plans")]
    [InlineData("AppServiceOther", "Home")]
    public void ANotificationOpensItsPageOnlyForThisAppAndAlwaysSetsBadgeAndSound(string appName, string pageShown)
    {
        AppHost.Launch(_cloud.Uri);
        var message = "{\"AppName\":\"" + appName + "\",\"Notification\":[{\"PageName\":\"Plans\",\"OpenPage\":true}]}";

        var printed = TestHost.Printed(() => NotificationService.ReceiveNotification("Plan", message, null));

        Assert.Equal(pageShown, ((MasterPage)App.Current.MainPage).PageName);
        Assert.Equal(pageShown == "Plans", printed.Contains("[iOS] showing Plans"));
        // The current badge is read from the printed text, and the scheduled notification must
        // carry that number plus one.
        var badge = int.Parse(Regex.Match(printed, @"\[iOS\] badge: (\d+)").Groups[1].Value);
        Assert.Contains($"badge={badge + 1}, sound=UILocalNotificationDefaultSoundName", printed);
    }

    [Fact]
    public void AnOpenDocumentNotificationDownloadsTracksAndOpensNewFilesOnce()
    {
        AppHost.Launch(_cloud.Uri);
        _cloud.Put("files/report.txt", "quarterly");
        // The blob key is the file metadata encrypted with CryptoEngine.Key, the same key
        // DocumentFinderService uses to get the file name back.
        var blobKey = AppHost.Encrypt("{\"FileFullName\":\"report.txt\"}", CryptoEngine.Key);
        _cloud.Put("documents/D7", "{\"DocumentNumber\":\"D7\",\"Files\":[{\"BlobKey\":\"" + blobKey + "\",\"Url\":\"" + _cloud.Uri + "files/report.txt\"}]}");
        var message = "{\"AppName\":\"AppServiceMobileAction\",\"Notification\":[{\"OpenDocument\":true,\"DocumentParameters\":[{\"DocumentNumber\":\"D7\"}]}]}";
        var downloaded = Path.Combine(Xamarin.Forms.DependencyService.Get<IPathManager>().GetPath(IPathManager.DataFilesPath), "report.txt");
        var modals = App.Current.MainPage.Navigation.ModalStack;

        NotificationService.ReceiveNotification("Document", message, null);
        // The document viewer is shown modally, so a growing modal stack marks the end of the
        // download and open.
        TestHost.RunUntil(() => App.Current.MainPage.Navigation.ModalStack.Count > modals.Count);

        Assert.Equal("quarterly", File.ReadAllText(downloaded));
        Assert.Single(new AzureFileOrganiser("D7").OpenAzureFileJson.TrackedDocuments);
        var page = (ViewFileDocument)App.Current.MainPage.Navigation.ModalStack.Last();
        Assert.Equal(downloaded, ((ViewFileViewModel)page.BindingContext).File);
        // After the download is deleted, a repeat notification must not fetch it again, because
        // its blob key is already tracked.
        File.Delete(downloaded);
        NotificationService.ReceiveNotification("Document", message, null);
        TestHost.Run(1);
        Assert.False(File.Exists(downloaded));
        // The cloud holds no document D8, so the pull for it logs an error.
        Assert.Contains("[Error]", TestHost.Printed(() => NotificationService.ReceiveNotification("Document", message.Replace("D7", "D8"), null), 1));
    }

    /// <summary>
    /// Disposes the Cloud after each test.
    /// </summary>
    public void Dispose()
    {
        _cloud.Dispose();
    }
}
