/*
 * Implements the iOS side of the Xamarin.Forms file service and holds the JSON model for push
 * notification payloads. Save keeps a Notifications.json file in the user application directory,
 * seeding it from an empty NotificationData object when it is absent, then splicing the text of
 * the given file onto its end. Open either shows a file in a modal viewer page or hands the path
 * to MessagingCenter subscribers, depending on App.File. PickFile presents the document picker
 * suited to the iOS major version and returns a task that completes with the chosen file's bytes,
 * or with null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telbera.MobileAction.ContentPages;
using Telbera.MobileAction.DependencyService;
using Telbera.MobileAction.Models;
using Foundation;
using MobileCoreServices;
using UIKit;
using Xamarin.Forms;

[assembly: Dependency(typeof(Telbera.MobileAction.iOS.DependencyService.FileService))]
namespace Telbera.MobileAction.iOS.DependencyService
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using Newtonsoft.Json;
    using static Helpers.Helpers;

    /// <summary>
    /// Registered through the assembly Dependency attribute above, so shared code gets it from
    /// DependencyService; NotificationService also creates one directly to open downloaded files.
    /// </summary>
    public class FileService : IFileService
    {
        /// <summary>
        /// Resolves to the LocalApplicationData special folder; Save does not use it and builds its
        /// path from the user application directory instead.
        /// </summary>
        public string DocumentsPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        }
        /// <summary>
        /// Seeds Notifications.json when absent, then rewrites it with the text read from filePath
        /// spliced onto the end of the stored text.
        /// </summary>
        public void Save(string filePath, Stream stream)
        {
            // Reused for whichever buffer is about to be written, first the seed and then the
            // combined text.
            NSData data;
            // All properties stay null, so this instance only supplies the seed contents for a
            // file that does not exist yet.
            var notifications = new NotificationData();
            var fileName = "Notifications.json";

            // Get current file.
            var documentsUrl = NSFileManager.DefaultManager.GetUrl(NSSearchPathDirectory.ApplicationDirectory,
                NSSearchPathDomain.User, null, true, out _);

            // See if the file exists.
            var exists = File.Exists(Path.Combine(documentsUrl.Path, fileName));

            // Checked against the file system path, so the seeding step runs only when no
            // notifications file exists yet.
            if (!exists)
            {
                // With default Json.NET settings, null properties are still written, so the seed
                // is an object with three null values.
                var myJsonString = JsonConvert.SerializeObject(notifications);
                var destinationData = new NSMutableData();
                // Disposing the writer flushes the JSON text into destinationData before it is
                // used on the next lines.
                using (var writer = new StreamWriter(destinationData.AsStream()))
                {
                    writer.Write(myJsonString);
                }

                data = destinationData;
                // FileWriteAllData comes from the static Helpers import and receives the full path
                // of Notifications.json.
                FileWriteAllData(data, Path.Combine(documentsUrl.Path, fileName));
            }

            // The splice step runs only when Xamarin.Forms reports the iOS platform.
            if (Device.RuntimePlatform == Device.iOS)
            {
                // The source file is read fully as text and re-encoded into an NSMutableData
                // buffer; StreamWriter writes UTF-8 by default.
                using (var source = File.OpenRead(filePath))
                using (var destination = new NSMutableData())
                using (var writer = new StreamWriter(destination.AsStream()))
                {
                    writer.Write(new StreamReader(source).ReadToEnd());
                    // Flush is needed because this writer stays open inside the using block while
                    // the buffer is read on the next lines.
                    writer.Flush();
                    data = destination;

                    // Store notifications into a file
                    var file = GetFile(Path.Combine(documentsUrl.Path, fileName));

                    // Removes last line of json document
                    var current = file.Length - 3;

                    // Add new line of json document
                    var newFile = file.ToString(NSStringEncoding.UTF8).ToString().Remove((int) current, 3);
                    // The new text is decoded back from the buffer as UTF-8 so it can be joined
                    // with the stored text as strings.
                    var newJson = data.ToString(NSStringEncoding.UTF8);
                    // The new text gets a leading comma and a closing bracket; for example, stored
                    // text '[A]\r\n' loses its last three characters to become '[A', and appending
                    // ',B]' gives '[A,B]'.
                    var notification = $",{newJson}]";

                    // A fresh buffer holds the combined text; disposing the writer below flushes
                    // it before the file is written.
                    var sendData = new NSMutableData();
                    using (var wrt = new StreamWriter(sendData.AsStream()))
                    {
                        wrt.Write(newFile + notification);
                    }

                    data = sendData;
                    // The whole file is rewritten with the combined text rather than appended to.
                    FileWriteAllData(data, Path.Combine(documentsUrl.Path, fileName));
                }
            }
        }

        /// <summary>
        /// Routes a file for display: when App.File is true a ViewFileDocument page is pushed
        /// modally, otherwise the path is sent through MessagingCenter with this service as sender,
        /// an empty message name and object and string type arguments.
        /// </summary>
        public void Open(string filePath)
        {
            if (App.File == true)
            {
                // Both branches queue their work on the main thread, since page navigation must
                // run there.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    ViewFileDocument viewFile = new ViewFileDocument(filePath);
                    await App.Current.MainPage.Navigation.PushModalAsync(viewFile);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => { MessagingCenter.Send<object, string>(this, "", filePath); });
            }
        }

        public void Delete(string filePath)
        {
            // File.Delete does not throw for a missing file, but it does throw when the containing
            // directory does not exist.
            File.Delete(filePath);
        }

        /// <summary>
        /// Deletes the directory and any files within.
        /// </summary>
        /// <param name="path">Path.</param>
        public void DeleteDirectory(string path)
        {
            // The recursive flag removes nested files and folders; without it a non-empty
            // directory would throw an IOException.
            Directory.Delete(path, true);
        }

        /// <summary>
        /// Creates a new directory at the path.
        /// </summary>
        /// <param name="path">Path.</param>
        public void CreateDirectory(string path)
        {
            // Creates any missing parent folders and does nothing when the directory already
            // exists.
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Method <c>PickFile</c> opens the document picker to pick any document type.
        /// </summary>
        /// <returns>The document the user selected.</returns>
        public Task<Attachment> PickFile()
        {
            // The task is completed from picker event handlers, so PickFile returns at once and
            // the caller awaits the user's choice; each handler finishes with an Attachment or
            // null.
            var taskCompletionSource = new TaskCompletionSource<Attachment>();

            // Takes the part of the system version before the first dot, so '12.4.1' gives 12, to
            // choose the picker flow below.
            var iosMajorVersion = int.Parse(UIDevice.CurrentDevice.SystemVersion.Split('.')[0]);
            switch (iosMajorVersion)
            {
                // iOS 11: a document menu is shown first, and the document picker it hands back is
                // wired up and presented from its DidPickDocumentPicker event.
                case 11:
                    var importMenu = new UIDocumentMenuViewController(new[] {UTType.Data}, UIDocumentPickerMode.Open);
                    importMenu.DidPickDocumentPicker += (sender, args) =>
                    {
                        args.DocumentPicker.DidPickDocumentAtUrls += (o, e) =>
                        {
                            // An empty selection completes with null instead of indexing into the
                            // array.
                            if (e.Urls.Length == 0)
                            {
                                taskCompletionSource.SetResult(null);
                                return;
                            }

                            // Only the first URL is read, with security-scoped access opened just
                            // before the read and closed straight after.
                            e.Urls[0].StartAccessingSecurityScopedResource();
                            var data = NSData.FromUrl(e.Urls[0]);
                            e.Urls[0].StopAccessingSecurityScopedResource();
                            taskCompletionSource.SetResult(new Attachment
                            {
                                AttachmentType = AttachmentType.File,
                                Name = e.Urls[0].LastPathComponent,
                                DataArray = data.ToArray()
                            });
                        };
                        // The single-URL pick event is also handled, reading the file directly
                        // without security-scoped access.
                        args.DocumentPicker.DidPickDocument += (s, e) =>
                        {
                            var data = NSData.FromUrl(e.Url);
                            taskCompletionSource.SetResult(new Attachment
                            {
                                AttachmentType = AttachmentType.File,
                                Name = e.Url.LastPathComponent,
                                DataArray = data.ToArray()
                            });
                        };
                        args.DocumentPicker.WasCancelled += (s, e) => { taskCompletionSource.SetResult(null); };
                        // Presentation is queued on the main thread because UIKit presentation
                        // must happen there.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UIWindow window = UIApplication.SharedApplication.KeyWindow;
                            var vc = window.RootViewController;
                            // Walks to the top-most presented controller, since UIKit will not
                            // present from a controller that is already presenting another.
                            while (vc.PresentedViewController != null)
                            {
                                vc = vc.PresentedViewController;
                            }

                            vc.PresentViewController(args.DocumentPicker, true, null);
                        });
                    };
                    // Cancelling the menu itself, before any picker is chosen, completes with
                    // null.
                    importMenu.WasCancelled += (sender, args) => { taskCompletionSource.SetResult(null); };

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UIWindow window = UIApplication.SharedApplication.KeyWindow;
                        var vc = window.RootViewController;
                        while (vc.PresentedViewController != null)
                        {
                            vc = vc.PresentedViewController;
                        }

                        vc.PresentViewController(importMenu, true, null);
                    });
                    break;

                // iOS 12: the same menu flow as iOS 11, handling only the multi-URL pick event.
                case 12:
                    var importMenu1 = new UIDocumentMenuViewController(new[] {UTType.Data}, UIDocumentPickerMode.Open);
                    importMenu1.WasCancelled += (s, e) => { taskCompletionSource.SetResult(null); };
                    importMenu1.DidPickDocumentPicker += (sender, args) =>
                    {
                        args.DocumentPicker.DidPickDocumentAtUrls += (o, e) =>
                        {
                            e.Urls[0].StartAccessingSecurityScopedResource();
                            var data = NSData.FromUrl(e.Urls[0]);
                            e.Urls[0].StopAccessingSecurityScopedResource();
                            taskCompletionSource.SetResult(new Attachment
                            {
                                AttachmentType = AttachmentType.File,
                                Name = e.Urls[0].LastPathComponent,
                                DataArray = data.ToArray()
                            });
                        };
                        args.DocumentPicker.WasCancelled += (s, e) => { taskCompletionSource.SetResult(null); };
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UIWindow window = UIApplication.SharedApplication.KeyWindow;
                            var vc = window.RootViewController;
                            while (vc.PresentedViewController != null)
                            {
                                vc = vc.PresentedViewController;
                            }

                            vc.PresentViewController(args.DocumentPicker, true, null);
                        });
                    };

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        
                        UIWindow window = UIApplication.SharedApplication.KeyWindow;
                        // When no key window is set, the first application window is used so there
                        // is still a root controller to present from.
                        if (window == null)
                        {
                            window = UIApplication.SharedApplication.Windows[0];
                        }
                        var vc = window.RootViewController;
                        while (vc.PresentedViewController != null)
                        {
                            vc = vc.PresentedViewController;
                        }

                        vc.PresentViewController(importMenu1, true, null);
                    });
                    break;

                // Every other major version, below 11 or from 13 on, uses the document picker
                // directly without the menu.
                default:
                    var documentPicker = new UIDocumentPickerViewController(new[] {UTType.Data},
                        UIDocumentPickerMode.Open);
                    documentPicker.DidPickDocument += (s, e) =>
                    {
                        var url = e.Url;

                        // A null URL completes the task with null.
                        if (url != null)
                        {
                            // The read happens inside this callback, which the file coordinator
                            // invokes with the URL it grants for reading.
                            Action<NSUrl> urlsAction = i =>
                            {
                                var data = NSData.FromUrl(i);
                                taskCompletionSource.SetResult(new Attachment
                                {
                                    AttachmentType = AttachmentType.File,
                                    Name = i.LastPathComponent,
                                    DataArray = data.ToArray()
                                });
                            };
                            // Access to the security-scoped resource is held around the
                            // coordinated read, which runs its accessor before returning.
                            url.StartAccessingSecurityScopedResource();
                            var secureFileCoordinator = new NSFileCoordinator();
                            NSError error;
                            // ForUploading asks the coordinator for a readable snapshot of the
                            // item, so a packaged document can be read as one file.
                            secureFileCoordinator.CoordinateRead(url, NSFileCoordinatorReadingOptions.ForUploading,
                                out error, urlsAction);
                            url.StopAccessingSecurityScopedResource();
                            // A coordination error completes the task with null.
                            if (error != null)
                            {
                                taskCompletionSource.SetResult(null);
                            }
                        }
                        else
                        {
                            taskCompletionSource.SetResult(null);
                        }
                    };
                    documentPicker.WasCancelled += (s, e) => { taskCompletionSource.SetResult(null); };

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UIWindow window = UIApplication.SharedApplication.KeyWindow;
                        var vc = window.RootViewController;
                        while (vc.PresentedViewController != null)
                        {
                            vc = vc.PresentedViewController;
                        }

                        vc.PresentViewController(documentPicker, true, null);
                    });
                    break;
            }

            // Returned before the user acts; it completes when one of the handlers above sets its
            // result.
            return taskCompletionSource.Task;
        }
    }

    /// <summary>
    /// Plain JSON model: NotificationService deserializes incoming push messages into it and reads
    /// its first Notification entry, and Save serializes an empty instance to seed the
    /// notifications file.
    /// </summary>
    public class NotificationData
    {
        private string _textMessage;
        private string _appName;
        private List<Notifications> _notifications;

        public string TextMessage
        {
            get { return _textMessage; }
            set { _textMessage = value; }
        }

        public string AppName
        {
            get { return _appName; }
            set { _appName = value; }
        }

        /// <summary>
        /// The property name Notification is the JSON key Json.NET matches, so a payload using
        /// another key leaves this list null.
        /// </summary>
        public List<Notifications> Notification
        {
            get { return _notifications; }
            set { _notifications = value; }
        }

        /// <summary>
        /// Wraps a list of NotificationData objects under a single property.
        /// </summary>
        public class MessageWrapper
        {
            private List<NotificationData> _notificationMessage;

            public List<NotificationData> NotificationMessage
            {
                get { return _notificationMessage; }
                set { _notificationMessage = value; }
            }
        }

        /// <summary>
        /// One requested action: whether to open a named page and whether to pull documents, each
        /// with its own parameter list.
        /// </summary>
        public class Notifications
        {
            private string _pageName;
            private bool _openPage;
            private List<PageParameter> _pageParameters;
            private bool _openDocument;
            private List<DocumentParameter> _documentParameters;

            public string PageName
            {
                get { return _pageName; }
                set { _pageName = value; }
            }

            public bool OpenPage
            {
                get { return _openPage; }
                set { _openPage = value; }
            }

            public List<PageParameter> PageParameters
            {
                get { return _pageParameters; }
                set { _pageParameters = value; }
            }

            
            /// <summary>
            /// When true on the first entry, NotificationService starts a pull for the first
            /// DocumentParameter's number.
            /// </summary>
            public bool OpenDocument
            {
                get { return _openDocument; }
                set { _openDocument = value; }
            }

            public List<DocumentParameter> DocumentParameters
            {
                get { return _documentParameters; }
                set { _documentParameters = value; }
            }
        }

        /// <summary>
        /// Parameters carried with a page request.
        /// </summary>
        public class PageParameter
        {
            private string _orderNumber;
            private string _backEndLogic;

            public string OrderNumber
            {
                get { return _orderNumber; }
                set { _orderNumber = value; }
            }

            public string BackEndLogic
            {
                get { return _backEndLogic; }
                set { _backEndLogic = value; }
            }
        }

        /// <summary>
        /// Parameters for a document request; DocumentNumber is the blob name that is fetched and
        /// whose tracked files are opened.
        /// </summary>
        public class DocumentParameter
        {
            private string _documentNumber;
            private string _backEndLogic;

            public string DocumentNumber
            {
                get { return _documentNumber; }
                set { _documentNumber = value; }
            }

            public string BackEndLogic
            {
                get { return _backEndLogic; }
                set { _backEndLogic = value; }
            }
        }
    }
}
