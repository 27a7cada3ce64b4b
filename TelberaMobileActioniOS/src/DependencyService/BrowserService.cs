/*
 * Opens a URL through UIApplication on iOS and is registered as the Forms DependencyService
 * implementation of IBrowserService.
 */
using Telbera.Common.Interfaces;
using Foundation;
using UIKit;
using Xamarin.Forms;

[assembly: Dependency(typeof(Telbera.MobileAction.iOS.DependencyService.BrowserService))]
namespace Telbera.MobileAction.iOS.DependencyService
{
    public class BrowserService : IBrowserService
    {
        public void OpenBrowser(string url)
        {
            UIApplication.SharedApplication.OpenUrl(new NSUrl(url));
        }
    }
}
