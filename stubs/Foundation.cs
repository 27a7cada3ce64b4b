// Stand-in for Xamarin.iOS Foundation: object model, strings, numbers, collections, data, URLs, dates, locale and
// process info, plus the readers that turn Info.plist and push payload JSON into Foundation objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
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

    public void Dispose()
    {
    }
}

public class NSString : NSObject
{
    readonly string _value;

    public NSString(string str)
    {
        _value = str;
    }

    public static implicit operator NSString(string str) => str == null ? null : new NSString(str);
    public static implicit operator string(NSString str) => str?._value;
    public override string Description => _value;
    public override bool Equals(object obj) => obj is NSString s && s._value == _value;
    public override int GetHashCode() => _value.GetHashCode();
}

public class NSNumber : NSObject
{
    readonly double _value;

    public NSNumber(int value) : this((double)value)
    {
    }

    public NSNumber(double value)
    {
        _value = value;
    }

    public NSNumber(bool value) : this(value ? 1.0 : 0.0)
    {
    }

    public static NSNumber FromInt32(int value) => new NSNumber(value);
    public static NSNumber FromFloat(float value) => new NSNumber((double)value);
    public int Int32Value => (int)_value;
    public double DoubleValue => _value;
    public bool BoolValue => _value != 0;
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
    public T GetItem<T>(nuint index) where T : NSObject => (T)Items[(int)index];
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

public class NSSet<T> : NSSet where T : NSObject
{
    public NSSet(params T[] objs) : base(objs)
    {
    }
}

public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
{
    readonly Dictionary<NSObject, NSObject> _items = new();

    public static NSDictionary FromObjectsAndKeys(NSObject[] objects, NSObject[] keys)
    {
        var dict = new NSDictionary();
        for (var i = 0; i < keys.Length; i++)
        {
            dict._items[keys[i]] = objects[i];
        }

        return dict;
    }

    public nuint Count => (nuint)_items.Count;
    public NSObject[] Keys => _items.Keys.ToArray();
    public NSObject this[NSObject key] => ObjectForKey(key);
    public NSObject this[NSString key] => ObjectForKey(key);
    public NSObject this[string key] => ObjectForKey(new NSString(key));
    public NSObject ObjectForKey(NSObject key) => key != null && _items.TryGetValue(key, out var value) ? value : null;

    // A dotted path of keys through nested dictionaries ("aps.alert").
    public NSObject ValueForKeyPath(NSString keyPath) =>
        ((string)keyPath).Split('.').Aggregate((NSObject)this, (o, key) => (o as NSDictionary)?.ObjectForKey(new NSString(key)));

    public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator() => _items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    public override string Description => "{" + string.Join(" ", _items.Select(p => $"{p.Key} = {p.Value};")) + "}";

    // JSON (a push payload) to NSDictionary, NSArray, NSString and NSNumber.
    internal static NSObject FromJson(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var dict = new NSDictionary();
                foreach (var p in e.EnumerateObject().Where(p => p.Value.ValueKind != JsonValueKind.Null))
                {
                    dict._items[new NSString(p.Name)] = FromJson(p.Value);
                }

                return dict;
            case JsonValueKind.Array:
                return new NSArray { Items = e.EnumerateArray().Select(FromJson).ToList() };
            case JsonValueKind.Number:
                return new NSNumber(e.GetDouble());
            case JsonValueKind.True:
            case JsonValueKind.False:
                return new NSNumber(e.GetBoolean());
            default:
                return new NSString(e.ToString());
        }
    }

    // An XML property list element (Info.plist) to its Foundation object.
    internal static NSObject FromPlist(XElement e)
    {
        switch (e.Name.LocalName)
        {
            case "dict":
                var dict = new NSDictionary();
                var children = e.Elements().ToList();
                for (var i = 0; i + 1 < children.Count; i += 2)
                {
                    dict._items[new NSString(children[i].Value)] = FromPlist(children[i + 1]);
                }

                return dict;
            case "array":
                return new NSArray { Items = e.Elements().Select(FromPlist).ToList() };
            case "integer":
            case "real":
                return new NSNumber(double.Parse(e.Value, CultureInfo.InvariantCulture));
            case "true":
            case "false":
                return new NSNumber(e.Name.LocalName == "true");
            default:
                return new NSString(e.Value);
        }
    }
}

public class NSData : NSObject
{
    internal byte[] Bytes = Array.Empty<byte>();

    public static NSData FromArray(byte[] buffer) => new NSData { Bytes = (byte[])buffer.Clone() };
    public static NSData FromFile(string path) => File.Exists(path) ? new NSData { Bytes = File.ReadAllBytes(path) } : null;

    // A file URL reads the file; another URL is fetched (null on failure).
    public static NSData FromUrl(NSUrl url)
    {
        if (url.IsFileUrl)
        {
            return FromFile(url.Path);
        }

        try
        {
            using var client = new HttpClient();
            return new NSData { Bytes = client.GetByteArrayAsync(url.AbsoluteString).GetAwaiter().GetResult() };
        }
        catch (Exception ex) when (ex is HttpRequestException || ex is InvalidOperationException)
        {
            return null;
        }
    }

    public nuint Length => (nuint)Bytes.Length;
    public byte[] ToArray() => (byte[])Bytes.Clone();
    public Stream AsStream() => new DataStream(this);

    // The description form: hex in angle brackets, a space after every 4 bytes.
    public override string Description =>
        "<" + string.Join(" ", Bytes.Select((b, i) => (b, i)).GroupBy(x => x.i / 4, x => x.b.ToString("x2")).Select(g => string.Concat(g))) + ">";

    // Reads from the start of the data; writes (NSMutableData only) append.
    sealed class DataStream : Stream
    {
        readonly NSData _data;
        long _position;

        public DataStream(NSData data)
        {
            _data = data;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => _data is NSMutableData;
        public override long Length => _data.Bytes.Length;
        public override long Position { get => _position; set => throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        public override int Read(byte[] buffer, int offset, int count)
        {
            var n = (int)Math.Max(0, Math.Min(count, _data.Bytes.Length - _position));
            Array.Copy(_data.Bytes, _position, buffer, offset, n);
            _position += n;
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var mutable = _data as NSMutableData ?? throw new NotSupportedException("NSData is immutable.");
            mutable.Bytes = mutable.Bytes.Concat(buffer.Skip(offset).Take(count)).ToArray();
        }

        public override void Flush()
        {
        }
    }
}

public class NSMutableData : NSData
{
}

public class NSUrl : NSObject
{
    readonly Uri _uri;

    public NSUrl(string urlString)
    {
        AbsoluteString = urlString;
        Uri.TryCreate(urlString, UriKind.Absolute, out _uri);
    }

    public static NSUrl FromFilename(string url) => new NSUrl(new Uri(System.IO.Path.GetFullPath(url)).AbsoluteUri);
    public string AbsoluteString { get; }
    public string Host => _uri?.Host;
    public bool IsFileUrl => _uri != null && _uri.IsFile;
    public string LastPathComponent => System.IO.Path.GetFileName(Path ?? AbsoluteString.TrimEnd('/'));
    public bool StartAccessingSecurityScopedResource() => IsFileUrl;
    public override string Description => AbsoluteString;

    public string Path
    {
        get
        {
            var path = _uri == null ? null : _uri.IsFile ? _uri.LocalPath : Uri.UnescapeDataString(_uri.AbsolutePath);
            return path != null && path.Length > 1 ? path.TrimEnd('/') : path;
        }
    }

    public void StopAccessingSecurityScopedResource()
    {
    }
}

public class NSUrlRequest(NSUrl url) : NSObject
{
    public NSUrl Url { get; } = url;
}

public class NSError(NSString domain, nint code, NSDictionary userInfo) : NSObject
{
    public string Domain { get; } = domain;
    public nint Code { get; } = code;
    public NSDictionary UserInfo { get; } = userInfo;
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
    public static NSTimeZone DefaultTimeZone => new NSTimeZone { Name = TimeZoneInfo.Local.Id };
    public string Name { get; private set; }
}

public class NSLocale(string identifier) : NSObject
{
    public static NSLocale CurrentLocale => new NSLocale(DeviceFacts.LocaleIdentifier);
    public string LocaleIdentifier { get; } = identifier;
}

public struct NSOperatingSystemVersion
{
    public nint Major;
    public nint Minor;
    public nint PatchVersion;

    public NSOperatingSystemVersion(nint major, nint minor, nint patchVersion)
    {
        Major = major;
        Minor = minor;
        PatchVersion = patchVersion;
    }
}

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
