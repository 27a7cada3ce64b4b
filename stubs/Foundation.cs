// Stand-in for Xamarin.iOS Foundation: objects, strings, numbers, collections, data, URLs, dates, locale, process info.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using CoreGraphics;
using UIKit;

namespace Foundation;

[AttributeUsage(AttributeTargets.Class)]
public sealed class RegisterAttribute(string name) : Attribute
{
	public string Name { get; } = name;
}

public class NSObject : IDisposable
{
	public virtual string Description => "<" + GetType().Name + ">";
	public override string ToString() => Description;

	/// <summary>
	/// Does nothing here, unlike Xamarin.iOS, where Dispose releases the native object the instance
	/// wraps.
	/// </summary>
	public void Dispose()
	{
	}
}

public class NSString(string str) : NSObject
{
	readonly string _value = str;

	public static implicit operator NSString(string str) => str == null ? null : new NSString(str);
	public static implicit operator string(NSString str) => str?._value;
	public override string Description => _value;
	public override bool Equals(object obj) => obj is NSString s && s._value == _value;
	public override int GetHashCode() => _value.GetHashCode();
}

public class NSNumber(double value) : NSObject
{
	readonly double _value = value;

	public NSNumber(bool value) : this(value ? 1.0 : 0.0)
	{
	}

	public static NSNumber FromFloat(float value) => new NSNumber((double)value);
	public int Int32Value => (int)_value;
	public override string Description => _value.ToString(CultureInfo.InvariantCulture);
	public override bool Equals(object obj) => obj is NSNumber n && n._value == _value;
	public override int GetHashCode() => _value.GetHashCode();
}

public class NSValue : NSObject
{
	public static NSValue FromCGRect(CGRect rect) => new NSValue { CGRectValue = rect };
	public CGRect CGRectValue { get; private set; }
}

public class NSArray : NSObject, IEnumerable<NSObject>
{
	internal List<NSObject> Items;

	public static NSArray FromObjects(params NSObject[] items) => new NSArray { Items = items.ToList() };
	public nuint Count => (nuint)Items.Count;
	public IEnumerator<NSObject> GetEnumerator() => Items.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	public override string Description => "(" + string.Join(", ", Items) + ")";
}

public class NSSet : NSObject, IEnumerable<NSObject>
{
	readonly HashSet<NSObject> _items;

	public NSSet(params NSObject[] objs)
	{
		_items = new HashSet<NSObject>(objs);
	}

	public NSSet(params string[] strings) : this(strings.Select(s => (NSObject)new NSString(s)).ToArray())
	{
	}

	public nuint Count => (nuint)_items.Count;
	public bool Contains(NSObject obj) => _items.Contains(obj);
	public IEnumerator<NSObject> GetEnumerator() => _items.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class NSSet<T>(params T[] objs) : NSSet(objs) where T : NSObject
{
}

public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
{
	readonly Dictionary<NSObject, NSObject> _items = new();

	public static NSDictionary FromObjectsAndKeys(NSObject[] objects, NSObject[] keys) => FromPairs(keys.Zip(objects));
	public nuint Count => (nuint)_items.Count;
	public NSObject this[NSObject key] => ObjectForKey(key);
	public NSObject ObjectForKey(NSObject key) => key != null && _items.TryGetValue(key, out var value) ? value : null;

	public NSObject ValueForKeyPath(NSString keyPath) =>
		((string)keyPath).Split('.').Aggregate((NSObject)this, (o, key) => (o as NSDictionary)?.ObjectForKey(new NSString(key)));

	public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator() => _items.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	public override string Description => "{" + string.Join(" ", _items.Select(p => $"{p.Key} = {p.Value};")) + "}";

	static NSDictionary FromPairs(IEnumerable<(NSObject Key, NSObject Value)> pairs)
	{
		var dict = new NSDictionary();
		foreach (var (key, value) in pairs)
		{
			dict._items[key] = value;
		}

		return dict;
	}

	// A push payload.
	internal static NSObject FromJson(JsonElement e) => e.ValueKind switch
	{
		JsonValueKind.Object => FromPairs(e.EnumerateObject().Where(p => p.Value.ValueKind != JsonValueKind.Null).Select(p => ((NSObject)new NSString(p.Name), FromJson(p.Value)))),
		JsonValueKind.Array => new NSArray { Items = e.EnumerateArray().Select(FromJson).ToList() },
		JsonValueKind.Number => new NSNumber(e.GetDouble()),
		JsonValueKind.True or JsonValueKind.False => new NSNumber(e.GetBoolean()),
		_ => new NSString(e.ToString()),
	};

	// An Info.plist element.
	internal static NSObject FromPlist(XElement e) => e.Name.LocalName switch
	{
		"dict" => FromPairs(e.Elements().Chunk(2).Where(c => c.Length == 2).Select(c => ((NSObject)new NSString(c[0].Value), FromPlist(c[1])))),
		"array" => new NSArray { Items = e.Elements().Select(FromPlist).ToList() },
		"integer" or "real" => new NSNumber(double.Parse(e.Value, CultureInfo.InvariantCulture)),
		"true" or "false" => new NSNumber(e.Name.LocalName == "true"),
		_ => new NSString(e.Value),
	};
}

public class NSData : NSObject
{
	internal byte[] Bytes = Array.Empty<byte>();

	public static NSData FromArray(byte[] buffer) => new NSData { Bytes = (byte[])buffer.Clone() };
	public static NSData FromFile(string path) => File.Exists(path) ? new NSData { Bytes = File.ReadAllBytes(path) } : null;

	// Only file URLs (the picker's) are read: outside the sandbox, while their security-scoped access is open.
	public static NSData FromUrl(NSUrl url) => url.IsFileUrl && (url.Accessing || url.Path.StartsWith(Sandbox.Root)) ? FromFile(url.Path) : null;

	public nuint Length => (nuint)Bytes.Length;
	public byte[] ToArray() => (byte[])Bytes.Clone();
	/// <summary>
	/// The encoding argument is ignored and the bytes are always read as UTF-8, unlike Foundation,
	/// which decodes with the encoding given.
	/// </summary>
	public NSString ToString(NSStringEncoding encoding) => new NSString(System.Text.Encoding.UTF8.GetString(Bytes));

	// Reads from the start of the data; writes (NSMutableData only) append.
	public Stream AsStream() => this is NSMutableData mutable ? new AppendingStream(mutable) : new MemoryStream(Bytes, false);

	// As iOS describes data: "<ab12cd34 ef56>".
	public override string Description => "<" + string.Join(" ", Bytes.Chunk(4).Select(Convert.ToHexStringLower)) + ">";

	sealed class AppendingStream(NSMutableData data) : MemoryStream(data.Bytes, false)
	{
		public override bool CanWrite => true;
		public override void Write(byte[] buffer, int offset, int count) => data.Bytes = data.Bytes.Concat(buffer.Skip(offset).Take(count)).ToArray();
	}
}

/// <summary>
/// Has none of NSMutableData's own members, such as AppendData; the data grows only through writes
/// to AsStream.
/// </summary>
public class NSMutableData : NSData
{
}

public enum NSStringEncoding : ulong
{
	UTF8 = 4,
}

public class NSUrl : NSObject
{
	readonly Uri _uri;

	// A string that is no URL (a space in it) makes iOS return nil, and Xamarin.iOS throw.
	public NSUrl(string urlString)
	{
		if (urlString.Any(char.IsWhiteSpace))
		{
			throw new Exception("Could not initialize an instance of the type 'Foundation.NSUrl': the native 'initWithString:' method returned nil.");
		}

		AbsoluteString = urlString;
		Uri.TryCreate(urlString, UriKind.Absolute, out _uri);
	}

	public static NSUrl FromFilename(string url) => new NSUrl(new Uri(System.IO.Path.GetFullPath(url)).AbsoluteUri);
	public string AbsoluteString { get; }
	public string Host => _uri?.Host;
	public bool IsFileUrl => _uri != null && _uri.IsFile;
	public string LastPathComponent => System.IO.Path.GetFileName(Path ?? AbsoluteString.TrimEnd('/'));
	internal bool Accessing { get; private set; }
	public bool StartAccessingSecurityScopedResource() => Accessing = IsFileUrl;
	public override string Description => AbsoluteString;

	public string Path
	{
		get
		{
			var path = _uri == null ? null : _uri.IsFile ? _uri.LocalPath : Uri.UnescapeDataString(_uri.AbsolutePath);
			return path != null && path.Length > 1 ? path.TrimEnd('/') : path;
		}
	}

	public void StopAccessingSecurityScopedResource() => Accessing = false;
}

public class NSUrlRequest(NSUrl url) : NSObject
{
	public NSUrl Url { get; } = url;
}

public class NSError(NSString domain, nint code) : NSObject
{
	public string Domain { get; } = domain;
	public nint Code { get; } = code;
	public override string Description => $"Error Domain={Domain} Code={Code}";
}

public class NSDate : NSObject
{
	static readonly DateTime ReferenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static NSDate Now => (NSDate)DateTime.UtcNow;
	public static NSDate DistantPast => new NSDate { SecondsSinceReferenceDate = -63113904000 };
	public static NSDate FromTimeIntervalSinceNow(double secs) => new NSDate { SecondsSinceReferenceDate = Now.SecondsSinceReferenceDate + secs };
	public double SecondsSinceReferenceDate { get; private set; }
	public static explicit operator DateTime(NSDate d) => ReferenceDate.AddSeconds(Math.Clamp(d.SecondsSinceReferenceDate, -63113904000, 252423993599));
	public static explicit operator NSDate(DateTime dt) => new NSDate { SecondsSinceReferenceDate = (dt.ToUniversalTime() - ReferenceDate).TotalSeconds };
}

public class NSTimeZone : NSObject
{
	/// <summary>
	/// Carries no zone or identifier here, unlike Foundation's default time zone.
	/// </summary>
	public static NSTimeZone DefaultTimeZone => new NSTimeZone();
}

public class NSLocale(string identifier) : NSObject
{
	public static NSLocale CurrentLocale => new NSLocale(DeviceFacts.LocaleIdentifier);
	public string LocaleIdentifier { get; } = identifier;
}

public record struct NSOperatingSystemVersion(nint Major, nint Minor, nint PatchVersion);

public class NSProcessInfo : NSObject
{
	public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo();

	// Compares with DeviceFacts.SystemVersion.
	public bool IsOperatingSystemAtLeastVersion(NSOperatingSystemVersion version)
	{
		var parts = (DeviceFacts.SystemVersion + ".0.0").Split('.').Select(int.Parse).ToArray();
		return new Version(parts[0], parts[1], parts[2]) >= new Version((int)version.Major, (int)version.Minor, (int)version.PatchVersion);
	}
}
