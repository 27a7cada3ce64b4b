// Stand-in for Xamarin.iOS WebKit: a web view that keeps what it loads, and the website data store.
#pragma warning disable CS9113 // a stand-in may ignore an argument
using System;
using System.Collections.Immutable;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;

namespace WebKit;

public class WKWebViewConfiguration : NSObject
{
}

public class WKWebView(CGRect frame, WKWebViewConfiguration configuration) : UIView(frame)
{
	public NSUrl Url { get; private set; }

	// Stand-in: the HTML last loaded (null after loading a URL).
	public string LoadedHtml { get; private set; }
	public void LoadHtmlString(string htmlString, NSUrl baseUrl) => Load(htmlString, baseUrl);
	public void LoadRequest(NSUrlRequest request) => Load(null, request.Url);

	void Load(string html, NSUrl url)
	{
		LoadedHtml = html;
		Url = url;
		// Every load is recorded in the default store, whereas WebKit keeps data in the store set
		// on the view's configuration.
		WKWebsiteDataStore.DefaultDataStore.Visit(url);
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
	/// <summary>
	/// Only six types are listed here; WebKit's AllWebsiteDataTypes also holds others, such as
	/// WebSQL databases and the offline web application cache.
	/// </summary>
	static readonly string[] TypeNames =
	{
		"WKWebsiteDataTypeCookies", "WKWebsiteDataTypeDiskCache", "WKWebsiteDataTypeMemoryCache",
		"WKWebsiteDataTypeLocalStorage", "WKWebsiteDataTypeSessionStorage", "WKWebsiteDataTypeIndexedDBDatabases",
	};

	ImmutableList<WKWebsiteDataRecord> _records = ImmutableList<WKWebsiteDataRecord>.Empty;

	public static WKWebsiteDataStore DefaultDataStore { get; } = new WKWebsiteDataStore();
	public static NSSet<NSString> AllWebsiteDataTypes => new NSSet<NSString>(TypeNames.Select(n => new NSString(n)).ToArray());

	// Loading a page of a host adds (renews) a record for that host.
	internal void Visit(NSUrl url)
	{
		var host = url?.Host;
		if (!string.IsNullOrEmpty(host))
		{
			var record = new WKWebsiteDataRecord { DisplayName = host, DataTypes = AllWebsiteDataTypes };
			ImmutableInterlocked.Update(ref _records, list => list.RemoveAll(r => r.DisplayName == host).Add(record));
		}
	}

	public void FetchDataRecordsOfTypes(NSSet<NSString> dataTypes, Action<NSArray> completionHandler)
	{
		var records = NSArray.FromObjects(_records.Where(r => r.DataTypes.Any(dataTypes.Contains)).ToArray());
		NSRunLoop.Main.Post(() => completionHandler(records));
	}

	// Removes the types from records modified since the date; empty records go.
	public void RemoveDataOfTypes(NSSet<NSString> websiteDataTypes, NSDate date, Action completionHandler)
	{
		foreach (var record in _records.Where(r => r.Modified >= (DateTime)date))
		{
			record.DataTypes = new NSSet<NSString>(record.DataTypes.Cast<NSString>().Where(t => !websiteDataTypes.Contains(t)).ToArray());
		}

		ImmutableInterlocked.Update(ref _records, list => list.RemoveAll(r => r.DataTypes.Count == 0));
		NSRunLoop.Main.Post(() => completionHandler?.Invoke());
	}
}
