/*
 * Tests the IFileService that DependencyService resolves after launch, using real files under
 * TestHost.Home. Saving, opening, creating, deleting and picking are each driven through the
 * service. Picking returns a task that completes only after the test acts as the user on the
 * controller that TestHost.Presented finds on top. DeviceFacts.SystemVersion and App.File are
 * static state shared by every test, so each test that changes them sets them back to "15.0" and
 * false.
 */
using System.IO;
using Telbera.MobileAction;
using Telbera.MobileAction.ContentPages;
using Telbera.MobileAction.DependencyService;
using Telbera.MobileAction.Models;
using Telbera.MobileAction.iOS.DependencyService;
using Foundation;
using UIKit;
using Xunit;

namespace Telbera.Tests;

public class FileServiceTests
{
    readonly IFileService _fileService;

    public FileServiceTests()
    {
        AppHost.Launch();
        // Resolved after the launch, and again for each test, because xUnit makes a new instance
        // every time.
        _fileService = Xamarin.Forms.DependencyService.Get<IFileService>();
    }

    [Fact]
    public void SaveSeedsTheNotificationLogThenWritesTheAppendedEntry()
    {
        var log = Path.Combine(TestHost.Home, ".ios-sandbox", "Applications", "Notifications.json");
        var notification = Path.Combine(TestHost.Home, "notification.json");
        File.WriteAllText(notification, "{\"TextMessage\":\"Hi\"}");

        // The second argument is passed as null.
        _fileService.Save(notification, null);

        // The expected log is the serialized default NotificationData with its last three
        // characters cut off, then the new entry and a closing bracket. This shows that the entry
        // is written after the seeded content and does not replace it.
        var seeded = Newtonsoft.Json.JsonConvert.SerializeObject(new NotificationData());
        Assert.Equal(seeded[..^3] + ",{\"TextMessage\":\"Hi\"}]", File.ReadAllText(log));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OpenShowsTheFileInAModalPage(bool openItself)
    {
        App.File = openItself;
        var printed = TestHost.Printed(() => _fileService.Open("/files/report.pdf"));
        // Reset straight after the call so later tests see the default value.
        App.File = false;

        Assert.Contains("[iOS] presented report.pdf", printed);
        // The page must be the first page on the modal stack.
        var page = Assert.IsType<ViewFileDocument>(App.Current.MainPage.Navigation.ModalStack[0]);
        Assert.Equal("/files/report.pdf", ((ViewFileViewModel)page.BindingContext).File);
    }

    [Fact]
    public void FilesAndFoldersAreCreatedAndDeleted()
    {
        var folder = Path.Combine(TestHost.Home, "box", "inner");
        _fileService.CreateDirectory(folder);
        var file = Path.Combine(folder, "a.txt");
        File.WriteAllText(file, "a");

        _fileService.Delete(file);
        Assert.False(File.Exists(file));
        // Deletes the parent folder "box" and checks that "inner" is gone, so DeleteDirectory must
        // also remove nested folders.
        _fileService.DeleteDirectory(Path.GetDirectoryName(folder));
        Assert.False(Directory.Exists(folder));
    }

    [Theory]
    [InlineData("11.4")]
    [InlineData("12.1")]
    [InlineData("15.0")]
    public void PickFileGivesThePickedDocument(string systemVersion)
    {
        var file = Path.Combine(TestHost.Home, "picked.txt");
        File.WriteAllText(file, "abc");
        DeviceFacts.SystemVersion = systemVersion;

        var attachment = _fileService.PickFile();
        TestHost.Run();
        // Some system versions show a document menu before the picker. Choosing the picker there
        // and running the loop reaches the same picker as the other versions.
        if (TestHost.Presented() is UIDocumentMenuViewController menu)
        {
            menu.UserChoosesPicker();
            TestHost.Run();
        }

        ((UIDocumentPickerViewController)TestHost.Presented()).UserPicks(NSUrl.FromFilename(file));
        // Reset before the asserts, so a failed assert cannot leave an old version set for later
        // tests.
        DeviceFacts.SystemVersion = "15.0";

        // Result waits for the pick, which has already happened on the line above.
        Assert.Equal(AttachmentType.File, attachment.Result.AttachmentType);
        Assert.Equal("picked.txt", attachment.Result.Name);
        // The "u8" literal gives the UTF-8 bytes of "abc", the text written to the file.
        Assert.Equal("abc"u8.ToArray(), attachment.Result.DataArray);
    }

    [Theory]
    [InlineData("12.1")]
    [InlineData("15.0")]
    public void PickFileGivesNullWhenCancelled(string systemVersion)
    {
        DeviceFacts.SystemVersion = systemVersion;

        var attachment = _fileService.PickFile();
        TestHost.Run();
        DeviceFacts.SystemVersion = "15.0";
        // Cancels whichever controller the version presented, the menu or the picker.
        switch (TestHost.Presented())
        {
            case UIDocumentMenuViewController menu:
                menu.UserCancels();
                break;
            case UIDocumentPickerViewController picker:
                picker.UserCancels();
                break;
        }

        // A cancelled pick completes with a null attachment.
        Assert.Null(attachment.Result);
    }

    [Fact]
    public void NotificationsAreSupportedFromIOS13()
    {
        var installation = new DeviceInstallationService();

        // The version is "15.0" here, so support is reported. Version 12.4 is below 13 and reports
        // none.
        Assert.True(installation.NotificationsSupported);
        DeviceFacts.SystemVersion = "12.4";
        Assert.False(installation.NotificationsSupported);
        DeviceFacts.SystemVersion = "15.0";
    }
}
