// Stand-in for Xamarin.iOS Foundation services: the main run loop (with its SynchronizationContext), timers,
// notifications, user defaults kept in the app sandbox (a folder under $HOME, read at each use), the main bundle
// (Info.plist beside the app), the file manager, file coordination and the cookie store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;

namespace Foundation;

internal static class Sandbox
{
    internal static string Root => Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ios-sandbox");
}

// The app's assemblies, as in an app bundle: the loaded ones, the ones beside the app and, transitively, the ones they
// reference (framework assemblies are only taken when already loaded).
internal static class AppAssemblies
{
    internal static Assembly[] All()
    {
        var result = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
        var seen = new HashSet<string>(result.Select(a => a.GetName().Name));
        var pending = new Queue<AssemblyName>(Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
            .Select(f => new AssemblyName(Path.GetFileNameWithoutExtension(f))).Concat(result.SelectMany(a => a.GetReferencedAssemblies())));
        while (pending.TryDequeue(out var name))
        {
            if (IsFramework(name.Name) || !seen.Add(name.Name))
            {
                continue;
            }

            try
            {
                var assembly = Assembly.Load(name);
                result.Add(assembly);
                assembly.GetReferencedAssemblies().ToList().ForEach(pending.Enqueue);
            }
            catch (Exception ex) when (ex is IOException || ex is BadImageFormatException)
            {
            }
        }

        return result.ToArray();
    }

    static Type[] Types(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            return ex.Types.Where(t => t != null).ToArray();
        }
    }

    static bool IsFramework(string name) => name == "mscorlib" || name == "netstandard" || name.StartsWith("System") || name.StartsWith("Microsoft.");

    // The class registered with [Register(name)], else the class of that name, deriving from baseType.
    internal static Type FindRegistered(string name, Type baseType)
    {
        var types = All().Where(a => !IsFramework(a.GetName().Name)).SelectMany(Types).Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract).ToList();
        return types.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == name) ?? types.FirstOrDefault(t => t.Name == name);
    }
}

// Runs posted work, due timers and scheduled sources on the thread that runs it (the main thread).
public class NSRunLoop : NSObject
{
    readonly object _lock = new();
    readonly Queue<Action> _queue = new();
    readonly List<NSTimer> _timers = new();
    readonly List<Action> _sources = new();
    readonly RunLoopContext _context;
    int _operations;

    NSRunLoop()
    {
        _context = new RunLoopContext { Loop = this };
    }

    public static NSRunLoop Main { get; } = new NSRunLoop();
    internal Thread Thread { get; private set; }
    internal bool IsMainThread => Thread.CurrentThread == Thread;
    internal int PendingOperations => Volatile.Read(ref _operations);
    internal bool HasQueuedWork => Locked(() => _queue.Count > 0);
    internal void Post(Action action) => Change(() => _queue.Enqueue(action));
    internal void Wake() => Change(() => { });
    internal void AddTimer(NSTimer timer) => Change(() => _timers.Add(timer));
    internal void RemoveTimer(NSTimer timer) => Change(() => _timers.Remove(timer));
    internal void AddSource(Action check) => Change(() => _sources.Add(check));
    internal void RemoveSource(Action check) => Change(() => _sources.Remove(check));
    public void RunUntil(NSDate date) => Run(() => false, (DateTime)date);

    void Change(Action change) => Locked(() =>
    {
        change();
        return 0;
    });

    T Locked<T>(Func<T> func)
    {
        lock (_lock)
        {
            var result = func();
            Monitor.PulseAll(_lock);
            return result;
        }
    }

    // Runs passes on the calling thread with the run loop's SynchronizationContext until done() or the limit.
    internal void Run(Func<bool> done, DateTime untilUtc)
    {
        var previous = SynchronizationContext.Current;
        Thread = Thread.CurrentThread;
        SynchronizationContext.SetSynchronizationContext(_context);
        try
        {
            while (true)
            {
                RunPass();
                var now = DateTime.UtcNow;
                if (done() || now >= untilUtc)
                {
                    return;
                }

                lock (_lock)
                {
                    var wait = _timers.Select(t => t.FireAt - now).Append(untilUtc - now).Append(TimeSpan.FromMilliseconds(50)).Min();
                    if (_queue.Count == 0 && wait > TimeSpan.Zero)
                    {
                        Monitor.Wait(_lock, wait);
                    }
                }
            }
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    void RunPass()
    {
        var count = Locked(() => _queue.Count);
        for (var i = 0; i < count; i++)
        {
            var action = Locked(() => _queue.Dequeue());
            action();
        }

        var now = DateTime.UtcNow;
        foreach (var timer in Locked(() => _timers.Where(t => t.FireAt <= now).ToArray()))
        {
            timer.Fire();
        }

        foreach (var source in Locked(() => _sources.ToArray()))
        {
            source();
        }
    }

    sealed class RunLoopContext : SynchronizationContext
    {
        internal NSRunLoop Loop;

        public override void Post(SendOrPostCallback d, object state) => Loop.Post(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref Loop._operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref Loop._operations);
        public override SynchronizationContext CreateCopy() => this;

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Loop.IsMainThread)
            {
                d(state);
                return;
            }

            using var done = new ManualResetEventSlim();
            Loop.Post(() =>
            {
                d(state);
                done.Set();
            });
            done.Wait();
        }
    }
}

public class NSTimer : NSObject
{
    readonly Action<NSTimer> _action;

    NSTimer(double seconds, Action<NSTimer> action)
    {
        TimeInterval = seconds;
        _action = action;
        FireAt = DateTime.UtcNow.AddSeconds(seconds);
        NSRunLoop.Main.AddTimer(this);
    }

    public static NSTimer CreateRepeatingScheduledTimer(double seconds, Action<NSTimer> action) => new NSTimer(seconds, action);
    internal DateTime FireAt { get; private set; }
    public double TimeInterval { get; }
    public void Invalidate() => NSRunLoop.Main.RemoveTimer(this);

    internal void Fire()
    {
        FireAt = DateTime.UtcNow.AddSeconds(Math.Max(TimeInterval, 0.001));
        _action(this);
    }
}

public class NSNotification : NSObject
{
    public string Name { get; internal set; }
    public NSObject Object { get; internal set; }
    public NSDictionary UserInfo { get; internal set; }
}

// Observers are called on the posting thread.
public class NSNotificationCenter : NSObject
{
    readonly List<Observer> _observers = new();

    public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();

    public NSObject AddObserver(NSString aName, Action<NSNotification> notify)
    {
        var observer = new Observer { Name = aName, Notify = notify };
        lock (_observers)
        {
            _observers.Add(observer);
        }

        return observer;
    }

    public void RemoveObserver(NSObject observer)
    {
        lock (_observers)
        {
            _observers.Remove(observer as Observer);
        }
    }

    public void PostNotificationName(string aName, NSObject anObject, NSDictionary aUserInfo)
    {
        Observer[] matching;
        lock (_observers)
        {
            matching = _observers.Where(o => o.Name == null || o.Name == aName).ToArray();
        }

        foreach (var observer in matching)
        {
            observer.Notify(new NSNotification { Name = aName, Object = anObject, UserInfo = aUserInfo });
        }
    }

    sealed class Observer : NSObject
    {
        public string Name;
        public Action<NSNotification> Notify;
    }
}

// Written on each change to the sandbox's Library/Preferences/NSUserDefaults.json.
public class NSUserDefaults : NSObject
{
    static readonly object StandardLock = new();
    static NSUserDefaults _standard;
    readonly Dictionary<string, object> _values = new();
    readonly string _path = Path.Combine(Sandbox.Root, "Library", "Preferences", "NSUserDefaults.json");

    NSUserDefaults()
    {
        if (File.Exists(_path))
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(_path));
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                _values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : (object)(p.Value.ValueKind == JsonValueKind.True);
            }
        }
    }

    public static readonly NSString DidChangeNotification = new NSString("NSUserDefaultsDidChangeNotification");

    public static NSUserDefaults StandardUserDefaults
    {
        get
        {
            lock (StandardLock)
            {
                return _standard ??= new NSUserDefaults();
            }
        }
    }

    // The next use loads the defaults again, from the sandbox under the current $HOME.
    public static void ResetStandardUserDefaults()
    {
        lock (StandardLock)
        {
            _standard = null;
        }
    }

    public void SetString(string value, string defaultName) => Set(defaultName, value);
    public void SetBool(bool value, string defaultName) => Set(defaultName, value);
    public void RemoveObject(string defaultName) => Set(defaultName, null);
    public string StringForKey(string defaultName) => Get(defaultName) is bool b ? (b ? "1" : "0") : (string)Get(defaultName);
    public bool BoolForKey(string defaultName) => Get(defaultName) is bool b ? b : Get(defaultName) is string s && (s == "1" || s.Equals("YES", StringComparison.OrdinalIgnoreCase) || s.Equals("true", StringComparison.OrdinalIgnoreCase));
    public NSObject ObjectForKey(string defaultName) => Get(defaultName) is bool b ? new NSNumber(b) : Get(defaultName) is string s ? new NSString(s) : null;

    public bool Synchronize()
    {
        lock (_values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path + ".tmp", JsonSerializer.Serialize(_values));
            File.Move(_path + ".tmp", _path, true);
        }

        return true;
    }

    object Get(string key)
    {
        lock (_values)
        {
            return _values.TryGetValue(key, out var value) ? value : null;
        }
    }

    void Set(string key, object value)
    {
        lock (_values)
        {
            if (value == null)
            {
                _values.Remove(key);
            }
            else
            {
                _values[key] = value;
            }
        }

        Synchronize();
        NSNotificationCenter.DefaultCenter.PostNotificationName(DidChangeNotification, this, null);
    }
}

public class NSBundle : NSObject
{
    public static NSBundle MainBundle { get; } = new NSBundle();
    public string BundlePath => AppContext.BaseDirectory;

    // Info.plist beside the app, read at each use (empty when there is none).
    public NSDictionary InfoDictionary
    {
        get
        {
            var path = Path.Combine(BundlePath, "Info.plist");
            return File.Exists(path) ? (NSDictionary)NSDictionary.FromPlist(XDocument.Load(path).Root.Elements().First()) : new NSDictionary();
        }
    }
}

public enum NSSearchPathDirectory : ulong
{
    ApplicationDirectory = 1,
    LibraryDirectory = 5,
    DocumentDirectory = 9,
}

public enum NSSearchPathDomain : ulong
{
    None = 0,
    User = 1,
}

public class NSFileManager : NSObject
{
    public static NSFileManager DefaultManager { get; } = new NSFileManager();

    // The sandbox folder: Applications, Library or Documents.
    public NSUrl GetUrl(NSSearchPathDirectory directory, NSSearchPathDomain domain, NSUrl appropriateForUrl, bool shouldCreate, out NSError error)
    {
        error = null;
        var path = Path.Combine(Sandbox.Root, directory == NSSearchPathDirectory.ApplicationDirectory ? "Applications"
            : directory == NSSearchPathDirectory.LibraryDirectory ? "Library" : "Documents");
        if (shouldCreate)
        {
            Directory.CreateDirectory(path);
        }

        return NSUrl.FromFilename(path);
    }
}

public enum NSFileCoordinatorReadingOptions : ulong
{
    WithoutChanges = 1,
    ForUploading = 8,
}

public class NSFileCoordinator : NSObject
{
    // Runs the reader with the URL before returning; a missing file gives an error instead.
    public void CoordinateRead(NSUrl itemUrl, NSFileCoordinatorReadingOptions options, out NSError error, Action<NSUrl> worker)
    {
        var missing = itemUrl.IsFileUrl && !File.Exists(itemUrl.Path) && !Directory.Exists(itemUrl.Path);
        error = missing ? new NSError(new NSString("NSCocoaErrorDomain"), 260, null) : null;
        if (!missing)
        {
            worker(itemUrl);
        }
    }
}

public class NSHttpCookie(string name, string value, string path, string domain) : NSObject
{
    public string Name { get; } = name;
    public string Value { get; } = value;
    public string Path { get; } = path;
    public string Domain { get; } = domain;
    internal bool SameAs(NSHttpCookie c) => c.Name == Name && c.Path == Path && c.Domain == Domain;
}

// Cookies kept in memory.
public class NSHttpCookieStorage : NSObject
{
    readonly List<NSHttpCookie> _cookies = new();

    public static NSHttpCookieStorage SharedStorage { get; } = new NSHttpCookieStorage();

    public NSHttpCookie[] Cookies
    {
        get
        {
            lock (_cookies)
            {
                return _cookies.ToArray();
            }
        }
    }

    public void SetCookie(NSHttpCookie cookie)
    {
        lock (_cookies)
        {
            _cookies.RemoveAll(cookie.SameAs);
            _cookies.Add(cookie);
        }
    }

    public void DeleteCookie(NSHttpCookie cookie)
    {
        lock (_cookies)
        {
            _cookies.RemoveAll(cookie.SameAs);
        }
    }
}
