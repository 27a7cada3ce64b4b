using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Telbera.CloudSync.Common.CloudPersistence;
using Telbera.MobileAction;
using Telbera.MobileAction.iOS;
using Foundation;
using UIKit;

namespace Telbera.Tests;

/// <summary>
/// Starts the app as UIKit does: the delegate, its Window from the main storyboard, then
/// FinishedLaunching.
/// </summary>
public static class AppHost
{
    public static AppDelegate Launch(Uri cloud = null)
    {
        var appDelegate = new AppDelegate();
        var application = UIApplication.SharedApplication;
        application.Delegate = appDelegate;
        appDelegate.Window = new UIWindow { RootViewController = UIStoryboard.FromName("MainStoryboard", null).InstantiateInitialViewController() };
        appDelegate.FinishedLaunching(application, null);
        if (cloud != null)
        {
            App.BlobServiceClient = new BlobServiceClient(cloud);
        }

        return appDelegate;
    }

    /// <summary>
    /// A userInfo dictionary from key and value pairs; a value is a string, an int or a dictionary.
    /// </summary>
    public static NSDictionary Dict(params object[] pairs)
    {
        var keys = pairs.Where((_, i) => i % 2 == 0).Select(k => (NSObject)new NSString((string)k)).ToArray();
        var values = pairs.Where((_, i) => i % 2 == 1).Select(v => v is int n ? new NSNumber(n) : v as NSObject ?? new NSString((string)v)).ToArray();
        return NSDictionary.FromObjectsAndKeys(values, keys);
    }

    /// <summary>
    /// The push and blob key format: Base64 of a 16-byte IV and the AES-CBC cipher text.
    /// </summary>
    public static string Encrypt(string text, string key)
    {
        using var aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes(key);
        var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
        return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
    }

    public static string PushKey => Encoding.UTF8.GetString(Convert.FromBase64String(AppId.Key));
}
