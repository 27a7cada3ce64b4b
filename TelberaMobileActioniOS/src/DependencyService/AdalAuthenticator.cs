/*
 * Registers an iOS IAdalAuthenticator with the Xamarin.Forms DependencyService; ClearADFS builds a
 * WebViewController from the "MainStoryboard" storyboard and clears its cookie cache.
 */
using System.Net.Http;
using System.Security.Authentication;
using Telbera.Common.ADFS;
using Telbera.Common.Logger;
using Telbera.MobileAction.DependencyService;
using Telbera.MobileAction.iOS.DependencyService;
using Foundation;
using Newtonsoft.Json;
using UIKit;

[assembly: Xamarin.Forms.Dependency(typeof(AdalAuthenticator))]
namespace Telbera.MobileAction.iOS.DependencyService
{
    public class AdalAuthenticator : IAdalAuthenticator
    {
        public void ClearADFS()
        {
            UIStoryboard storyboard = UIStoryboard.FromName("MainStoryboard", null);
            // The cast throws InvalidCastException if the "WebViewStoryboard" identifier yields
            // another controller type.
            WebViewController webViewController = (WebViewController)storyboard.InstantiateViewController("WebViewStoryboard");
            webViewController.ClearCookiesCache();
        }
    }   
}
