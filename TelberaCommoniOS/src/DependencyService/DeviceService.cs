using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telbera.Common.DependencyService;
using Telbera.Common.iOS.Code;
using Telbera.Common.iOS.Controls;
using Foundation;
using MessageUI;
using UIKit;
using Xamarin.Forms;

[assembly: Dependency(typeof(Telbera.Common.iOS.DependencyService.DeviceService))]
namespace Telbera.Common.iOS.DependencyService
{
    public partial class DeviceService : IDeviceService
    {
        /// <summary>
        /// Checked on every read with a reachability call to the configured host, not from a cached
        /// state.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return Reachability.IsHostReachable(Reachability.HostName);
            }
        }

        public string BundleVersion
        {
            get { return NSBundle.MainBundle.InfoDictionary[new NSString("CFBundleVersion")].ToString(); }
        }

        /// <summary>
        /// Opens the mail composer with one recipient and at most one attachment sent as an image
        /// type. Without a mail account on the device nothing is sent.
        /// </summary>
        public void SendEmail(string toEmail, string subject, string text, string filePath)
        {
            if (!MFMailComposeViewController.CanSendMail)
            {
                return;
            }

            var controller = new MFMailComposeViewController();
            controller.SetSubject(subject);

            var toRecipients = new List<string> { toEmail };
            controller.SetToRecipients(toRecipients.ToArray());
            controller.SetMessageBody(text, false);

            var data = NSData.FromFile(filePath);

            if (data != null)
            {
                // The file's name without its last extension, and that extension as the type:
                // "/x/a.b.png" gives name "a.b" and type "png"; a file with no extension gives "".
                var fileName = Path.GetFileNameWithoutExtension(filePath);
                var fileType = Path.GetExtension(filePath).TrimStart('.');

                controller.AddAttachmentData(data, "image/"+fileType, fileName);
            }

            // Presentation must run on the main thread and from the top-most presented controller,
            // or UIKit refuses it.
            Device.BeginInvokeOnMainThread(() =>
            {
                var window = UIApplication.SharedApplication.KeyWindow;
                var vc = window.RootViewController;
                while (vc.PresentedViewController != null)
                {
                    vc = vc.PresentedViewController;
                }
                vc.PresentViewController(controller, true, null);
            });

            // handle when people send the mail or cancel
            controller.Finished += (s, args) =>
            {
                args.Controller.DismissViewController(true, null);
            };

        }

        /// <summary>
        /// Like SendEmail but accepts several files; a null or empty list sends the mail with no
        /// attachment. Without a mail account on the device nothing is sent.
        /// </summary>
        public void SendEmailNew(string toEmail, string subject, string text, List<string> filePaths)
        {
            var items = new List<QlPreviewItemFileSystem>();
            if (filePaths != null)
            {
                if (filePaths.Count > 0)
                {
                    foreach (var filePath in filePaths)
                    {
                        // Title is the file's name without its last extension.
                        var fileName = Path.GetFileNameWithoutExtension(filePath);

                        var item = new QlPreviewItemFileSystem(fileName, filePath);
                        items.Add(item);
                    }
                }
            }

            if (!MFMailComposeViewController.CanSendMail)
            {
                return;
            }

            var controller = new MFMailComposeViewController();
            controller.SetSubject(subject);

            var toRecipients = new List<string> { toEmail };
            controller.SetToRecipients(toRecipients.ToArray());
            controller.SetMessageBody(text, false);

            foreach (var item in items)
            {
                var data = NSData.FromFile(item.FilePath);

                if (data != null)
                {
                    // The MIME subtype is the last extension, e.g. "x/photo.jpeg" gives
                    // "image/jpeg".
                    controller.AddAttachmentData(data, "image/" + item.FilePath.Split('.').Last(), item.ItemTitle);
                }

            }

            Device.BeginInvokeOnMainThread(() =>
            {
                var window = UIApplication.SharedApplication.KeyWindow;
                var vc = window.RootViewController;
                while (vc.PresentedViewController != null)
                {
                    vc = vc.PresentedViewController;
                }
                vc.PresentViewController(controller, true, null);
            });

            // handle when people send the mail or cancel
            controller.Finished += (s, args) =>
            {
                args.Controller.DismissViewController(true, null);
            };

        }

        public void MakeCall(string phoneNumber)
        {
            // Only digits and "+" go into the URL, so spaces or brackets cannot make NSUrl
            // creation fail.
            UIApplication.SharedApplication.OpenUrl(new NSUrl("tel://" + string.Concat(phoneNumber.Where(c => char.IsDigit(c) || c == '+'))));
        }

        /// <summary>
        /// Must be called before IsOnline is used, since it sets the host that IsOnline checks.
        /// </summary>
        public void Initialize()
        {
            Reachability.ReachabilityChanged += delegate (object sender, System.EventArgs e)
            {
                OnNetworkStatusChanged();
            };

            Reachability.HostName = "https://server.example/";
        }
    }
}
