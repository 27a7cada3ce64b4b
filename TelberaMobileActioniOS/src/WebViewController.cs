using Foundation;
using UIKit;
using WebKit;

namespace Telbera.MobileAction.iOS
{
    /// <summary>
    /// The web login's controller, under "WebViewStoryboard" in MainStoryboard.
    /// </summary>
    [Register("WebViewController")]
    public class WebViewController : UIViewController
    {
        /// <summary>
        /// Removes every cookie and all website data, so the next ADFS login starts afresh.
        /// </summary>
        public void ClearCookiesCache()
        {
            var cookieStorage = NSHttpCookieStorage.SharedStorage;
            foreach (var cookie in cookieStorage.Cookies)
            {
                cookieStorage.DeleteCookie(cookie);
            }

            WKWebsiteDataStore.DefaultDataStore.RemoveDataOfTypes(WKWebsiteDataStore.AllWebsiteDataTypes, NSDate.DistantPast, () => { });
        }
    }
}
