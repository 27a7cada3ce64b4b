/*
 * Shows iOS document pickers: file picking is passed to FileService, and folder picking presents a
 * folder-only picker in open mode.
 */
using Telbera.Common.Interfaces;
using MobileCoreServices;
using UIKit;
using Xamarin.Forms;

[assembly: Dependency(typeof(Telbera.MobileAction.iOS.DependencyService.FileLocationLauncher))]
namespace Telbera.MobileAction.iOS.DependencyService
{
    /// <summary>
    /// Opens the document picker for a file, or for a folder.
    /// </summary>
    public class FileLocationLauncher : IFileLocationLauncher
    {
        public void PickFile()
        {
            new FileService().PickFile();
        }

        public void PickFolder()
        {
            var picker = new UIDocumentPickerViewController(new[] { UTType.Folder }, UIDocumentPickerMode.Open);
            // UIKit work runs on the main thread. Walking to the topmost presented controller is
            // needed because a controller that is already presenting something cannot present the
            // picker.
            Device.BeginInvokeOnMainThread(() =>
            {
                var controller = UIApplication.SharedApplication.KeyWindow.RootViewController;
                while (controller.PresentedViewController != null)
                {
                    controller = controller.PresentedViewController;
                }

                controller.PresentViewController(picker, true, null);
            });
        }
    }
}
