// Stand-in for Xamarin.iOS WebKit: a web view that keeps what it was asked to load, and the website data store
// (records kept in memory; loading a page of a host adds a record for that host).
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;

namespace WebKit;

public class WKWebViewConfiguration : NSObject
{
}

public class WKNavigation : NSObject
{
}

public class WKWebView : UIView
{
    public WKWebView(CGRect frame, WKWebViewConfiguration configuration) : base(frame)
    {
    }

    public NSUrl Url { get; private set; }

    // Stand-in: the HTML last loaded (null after loading a URL).
    public string LoadedHtml { get; private set; }

    public WKNavigation LoadHtmlString(string htmlString, NSUrl baseUrl)
    {
        LoadedHtml = htmlString;
        Url = baseUrl;
        WKWebsiteDataStore.DefaultDataStore.Visit(baseUrl);
        return new WKNavigation();
    }

    public WKNavigation LoadRequest(NSUrlRequest request)
    {
        LoadedHtml = null;
        Url = request.Url;
        WKWebsiteDataStore.DefaultDataStore.Visit(request.Url);
        return new WKNavigation();
    }
}

public class WKWebsiteDataRecord : NSObject
{
    public string DisplayName { get; internal set; }
    public NSSet<NSString> DataTypes { get; internal set; }
    internal DateTime Modified { get; } = DateTime.UtcNow;
}

public class WKWebsiteDataStore : NSObject
{
    static readonly string[] TypeNames =
    {
        "WKWebsiteDataTypeCookies", "WKWebsiteDataTypeDiskCache", "WKWebsiteDataTypeMemoryCache",
        "WKWebsiteDataTypeLocalStorage", "WKWebsiteDataTypeSessionStorage", "WKWebsiteDataTypeIndexedDBDatabases",
    };

    readonly List<WKWebsiteDataRecord> _records = new();

    public static WKWebsiteDataStore DefaultDataStore { get; } = new WKWebsiteDataStore();
    public static NSSet<NSString> AllWebsiteDataTypes => new NSSet<NSString>(TypeNames.Select(n => new NSString(n)).ToArray());

    // Loading a page of a host adds (renews) a record for that host.
    internal void Visit(NSUrl url)
    {
        var host = url?.Host;
        if (string.IsNullOrEmpty(host))
        {
            return;
        }

        lock (_records)
        {
            _records.RemoveAll(r => r.DisplayName == host);
            _records.Add(new WKWebsiteDataRecord { DisplayName = host, DataTypes = AllWebsiteDataTypes });
        }
    }

    public void FetchDataRecordsOfTypes(NSSet<NSString> dataTypes, Action<NSArray> completionHandler)
    {
        NSArray records;
        lock (_records)
        {
            records = NSArray.FromObjects(_records.Where(r => r.DataTypes.Any(dataTypes.Contains)).ToArray());
        }

        NSRunLoop.Main.Post(() => completionHandler(records));
    }

    public void RemoveDataOfTypes(NSSet<NSString> websiteDataTypes, NSDate date, Action completionHandler) =>
        Remove(websiteDataTypes, r => r.Modified >= (DateTime)date, completionHandler);

    public void RemoveDataOfTypes(NSSet<NSString> dataTypes, WKWebsiteDataRecord[] dataRecords, Action completionHandler) =>
        Remove(dataTypes, dataRecords.Contains, completionHandler);

    void Remove(NSSet<NSString> types, Func<WKWebsiteDataRecord, bool> which, Action completionHandler)
    {
        lock (_records)
        {
            foreach (var record in _records.Where(which).ToList())
            {
                record.DataTypes = new NSSet<NSString>(record.DataTypes.Cast<NSString>().Where(t => !types.Contains(t)).ToArray());
                if (record.DataTypes.Count == 0)
                {
                    _records.Remove(record);
                }
            }
        }

        NSRunLoop.Main.Post(() => completionHandler?.Invoke());
    }
}
