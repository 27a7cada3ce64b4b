// Stand-in for Xamarin.iOS Foundation services: run loop, timers, notifications, defaults, bundle, files, cookies.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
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

// The app's assemblies, as in an app bundle: the loaded ones and the ones beside the app.
internal static class AppAssemblies
{
	internal static Assembly[] All()
	{
		var loaded = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
		var names = loaded.Select(a => a.GetName().Name).ToHashSet();
		foreach (var name in Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Select(Path.GetFileNameWithoutExtension))
		{
			try
			{
				if (!IsFramework(name) && names.Add(name))
				{
					loaded.Add(Assembly.Load(new AssemblyName(name)));
				}
			}
			catch (Exception ex) when (ex is IOException || ex is BadImageFormatException)
			{
			}
		}

		return loaded.ToArray();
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

	// The class registered with [Register(name)], else the class of that name.
	internal static Type FindRegistered(string name, Type baseType)
	{
		var types = All().Where(a => !IsFramework(a.GetName().Name)).SelectMany(Types).Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract).ToList();
		return types.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == name) ?? types.FirstOrDefault(t => t.Name == name);
	}
}

// Runs posted work and due timers on the thread that runs it (the main thread).
public class NSRunLoop : NSObject
{
	readonly object _lock = new();
	readonly Queue<Action> _queue = new();
	readonly List<NSTimer> _timers = new();
	readonly RunLoopContext _context;
	Thread _thread;
	int _operations;

	NSRunLoop()
	{
		_context = new RunLoopContext { Loop = this };
	}

	public static NSRunLoop Main { get; } = new NSRunLoop();
	/// <summary>
	/// The main thread here is whichever thread last entered Run, unlike Foundation, where the main
	/// run loop belongs to the main thread from the start.
	/// </summary>
	internal bool IsMainThread => Thread.CurrentThread == _thread;
	internal int PendingOperations => Volatile.Read(ref _operations);
	internal bool HasQueuedWork => Locked(() => _queue.Count > 0);
	internal void Post(Action action) => Change(() => _queue.Enqueue(action));
	internal void Wake() => Change(() => { });
	internal void AddTimer(NSTimer timer) => Change(() => _timers.Add(timer));
	internal void RemoveTimer(NSTimer timer) => Change(() => _timers.Remove(timer));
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

	internal void Run(Func<bool> done, DateTime untilUtc)
	{
		var previous = SynchronizationContext.Current;
		_thread = Thread.CurrentThread;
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
		// Added to the main run loop from any thread, unlike Foundation's scheduled timers, which
		// go on the calling thread's run loop.
		NSRunLoop.Main.AddTimer(this);
	}

	public static NSTimer CreateRepeatingScheduledTimer(double seconds, Action<NSTimer> action) => new NSTimer(seconds, action);
	internal DateTime FireAt { get; private set; }
	public double TimeInterval { get; }
	public void Invalidate() => NSRunLoop.Main.RemoveTimer(this);

	internal void Fire()
	{
		// The next firing counts from the moment this one runs, so lateness adds up, unlike
		// Foundation, which keeps a repeating timer on its original schedule and skips missed
		// firings.
		FireAt = DateTime.UtcNow.AddSeconds(Math.Max(TimeInterval, 0.001));
		_action(this);
	}
}

public class NSNotification : NSObject
{
	public string Name { get; internal set; }
	public NSDictionary UserInfo { get; internal set; }
}

public class NSNotificationCenter : NSObject
{
	ImmutableList<Observer> _observers = ImmutableList<Observer>.Empty;

	public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();
	public void RemoveObserver(NSObject observer) => ImmutableInterlocked.Update(ref _observers, list => list.Remove(observer as Observer));

	public NSObject AddObserver(NSString aName, Action<NSNotification> notify)
	{
		var observer = new Observer { Name = aName, Notify = notify };
		ImmutableInterlocked.Update(ref _observers, list => list.Add(observer));
		return observer;
	}

	public void PostNotificationName(string aName, NSObject anObject, NSDictionary aUserInfo)
	{
		// anObject is dropped: observers match by name only and the notification carries no
		// sender, unlike Foundation, whose notifications keep the posting object.
		foreach (var observer in _observers.Where(o => o.Name == null || o.Name == aName))
		{
			observer.Notify(new NSNotification { Name = aName, UserInfo = aUserInfo });
		}
	}

	sealed class Observer : NSObject
	{
		public string Name;
		public Action<NSNotification> Notify;
	}
}

// Saved on each change to Library/Preferences/NSUserDefaults.json in the sandbox.
public class NSUserDefaults : NSObject
{
	static NSUserDefaults _standard;
	readonly string _path = Path.Combine(Sandbox.Root, "Library", "Preferences", "NSUserDefaults.json");
	ImmutableDictionary<string, object> _values = ImmutableDictionary<string, object>.Empty;

	NSUserDefaults()
	{
		if (File.Exists(_path))
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(_path));
			_values = doc.RootElement.EnumerateObject().ToImmutableDictionary(p => p.Name, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : (object)(p.Value.ValueKind == JsonValueKind.True));
		}
	}

	public static readonly NSString DidChangeNotification = new NSString("NSUserDefaultsDidChangeNotification");
	public static NSUserDefaults StandardUserDefaults => LazyInitializer.EnsureInitialized(ref _standard, () => new NSUserDefaults());

	// The next use loads them again (from the current $HOME).
	public static void ResetStandardUserDefaults() => _standard = null;
	public void SetString(string value, string defaultName) => Set(defaultName, value);
	public void SetBool(bool value, string defaultName) => Set(defaultName, value);
	public void RemoveObject(string defaultName) => Set(defaultName, null);
	public string StringForKey(string defaultName) => Get(defaultName) is bool b ? (b ? "1" : "0") : (string)Get(defaultName);
	public bool BoolForKey(string defaultName) => Get(defaultName) is true || StringForKey(defaultName) is "1";
	public NSObject ObjectForKey(string defaultName) => Get(defaultName) is bool b ? new NSNumber(b) : Get(defaultName) is string s ? new NSString(s) : null;
	object Get(string key) => _values.GetValueOrDefault(key);

	public bool Synchronize()
	{
		lock (_path)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(_path));
			File.WriteAllText(_path + ".tmp", JsonSerializer.Serialize(_values));
			File.Move(_path + ".tmp", _path, true);
		}

		return true;
	}

	void Set(string key, object value)
	{
		ImmutableInterlocked.Update(ref _values, values => value == null ? values.Remove(key) : values.SetItem(key, value));
		Synchronize();
		NSNotificationCenter.DefaultCenter.PostNotificationName(DidChangeNotification, this, null);
	}
}

public class NSBundle : NSObject
{
	public static NSBundle MainBundle { get; } = new NSBundle();
	public string BundlePath => AppContext.BaseDirectory;

	// Info.plist beside the app, read at each use.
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
}

public enum NSSearchPathDomain : ulong
{
	User = 1,
}

public class NSFileManager : NSObject
{
	public static NSFileManager DefaultManager { get; } = new NSFileManager();

	// The sandbox's Applications folder.
	public NSUrl GetUrl(NSSearchPathDirectory directory, NSSearchPathDomain domain, NSUrl appropriateForUrl, bool shouldCreate, out NSError error)
	{
		error = null;
		var path = Path.Combine(Sandbox.Root, "Applications");
		if (shouldCreate)
		{
			Directory.CreateDirectory(path);
		}

		return NSUrl.FromFilename(path);
	}
}

public enum NSFileCoordinatorReadingOptions : ulong
{
	ForUploading = 8,
}

public class NSFileCoordinator : NSObject
{
	// A missing file gives an error instead of a read.
	public void CoordinateRead(NSUrl itemUrl, NSFileCoordinatorReadingOptions options, out NSError error, Action<NSUrl> worker)
	{
		var missing = itemUrl.IsFileUrl && !File.Exists(itemUrl.Path) && !Directory.Exists(itemUrl.Path);
		error = missing ? new NSError(new NSString("NSCocoaErrorDomain"), 260) : null;
		if (!missing)
		{
			// The options are ignored and the worker gets itemUrl itself, unlike Foundation, where
			// ForUploading hands a directory over as a temporary zip archive.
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

public class NSHttpCookieStorage : NSObject
{
	ImmutableList<NSHttpCookie> _cookies = ImmutableList<NSHttpCookie>.Empty;

	public static NSHttpCookieStorage SharedStorage { get; } = new NSHttpCookieStorage();
	public NSHttpCookie[] Cookies => _cookies.ToArray();
	public void SetCookie(NSHttpCookie cookie) => ImmutableInterlocked.Update(ref _cookies, list => list.RemoveAll(cookie.SameAs).Add(cookie));
	public void DeleteCookie(NSHttpCookie cookie) => ImmutableInterlocked.Update(ref _cookies, list => list.RemoveAll(cookie.SameAs));
}
