// Stand-in for Xamarin.iOS UIKit (application level): UIApplication (Main plays iOS), its delegate, device and enums.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using CoreGraphics;
using Foundation;
using UserNotifications;

namespace UIKit;

// Stand-in: the facts of the simulated device, read by every member that depends on one; tests may set them.
public static class DeviceFacts
{
	public static string SystemVersion = "15.0";
	public static string LocaleIdentifier = "en_US";
	public static bool NetworkAvailable = true;
	public static bool NotificationsAllowed = true;
	public static bool MailAccountSet = true;
}

public class UIApplication : NSObject
{
	readonly List<UIWindow> _windows = new();
	ImmutableList<UILocalNotification> _scheduled = ImmutableList<UILocalNotification>.Empty;
	ImmutableHashSet<nint> _backgroundTasks = ImmutableHashSet<nint>.Empty;
	long _lastTaskId;
	nint _badge;
	UIWindow _keyWindow;
	bool _inBackground;
	readonly NSData _deviceToken = NSData.FromArray(RandomNumberGenerator.GetBytes(32));

	public static UIApplication SharedApplication { get; } = new UIApplication();
	public UIApplicationDelegate Delegate { get; set; }
	/// <summary>
	/// Falls back to the delegate's window before any window is made key, unlike UIKit, where
	/// KeyWindow stays null until then.
	/// </summary>
	public UIWindow KeyWindow => _keyWindow ?? Delegate?.Window;
	public UIWindow[] Windows => _windows.ToArray();
	public UILocalNotification[] ScheduledLocalNotifications => _scheduled.ToArray();

	// Stand-in: background tasks begun and not yet ended.
	public int BackgroundTaskCount => _backgroundTasks.Count;

	public nint ApplicationIconBadgeNumber
	{
		get => _badge;
		set
		{
			_badge = value;
			Console.WriteLine($"[iOS] badge: {value}");
		}
	}

	internal void MakeKey(UIWindow window)
	{
		_windows.Remove(window);
		_windows.Add(window);
		_keyWindow = window;
	}

	public bool OpenUrl(NSUrl url)
	{
		// Every URL is reported as opened, unlike UIKit, which returns false when no app can open
		// it.
		Console.WriteLine($"[iOS] open URL: {url.AbsoluteString}");
		return true;
	}

	// APNs answers each call on the run loop with the app's one device token: 32 random bytes, made once.
	public void RegisterForRemoteNotifications() => NSRunLoop.Main.Post(() => Delegate?.RegisteredForRemoteNotifications(this, _deviceToken));

	/// <summary>
	/// Only prints: no delegate callback with the granted settings follows, unlike UIKit.
	/// </summary>
	public void RegisterUserNotificationSettings(UIUserNotificationSettings notificationSettings) =>
		Console.WriteLine($"[iOS] authorization asked: {notificationSettings.Types}");

	public void CancelAllLocalNotifications() => _scheduled = ImmutableList<UILocalNotification>.Empty;

	public void ScheduleLocalNotification(UILocalNotification notification)
	{
		// Notifications are only recorded here and never fire at their FireDate, unlike UIKit,
		// which delivers them.
		ImmutableInterlocked.Update(ref _scheduled, list => list.Add(notification));
		Console.WriteLine($"[iOS] local notification scheduled: title={notification.AlertTitle ?? notification.AlertAction}, body={notification.AlertBody}, badge={notification.ApplicationIconBadgeNumber}, sound={notification.SoundName}");
	}

	/// <summary>
	/// backgroundTimeExpired is never called here, unlike UIKit, which calls it when background
	/// time runs out.
	/// </summary>
	public nint BeginBackgroundTask(Action backgroundTimeExpired)
	{
		var taskId = (nint)Interlocked.Increment(ref _lastTaskId);
		ImmutableInterlocked.Update(ref _backgroundTasks, tasks => tasks.Add(taskId));
		return taskId;
	}

	public void EndBackgroundTask(nint taskId)
	{
		if (ImmutableInterlocked.Update(ref _backgroundTasks, tasks => tasks.Remove(taskId)))
		{
			Console.WriteLine($"[iOS] background task {taskId} ended");
		}
	}

	// Plays iOS: launches the delegate, then runs the run loop and the host events from standard input
	// (push <APNs JSON>, background, terminate) until terminate or the end of input.
	public static void Main(string[] args, string principalClassName, string delegateClassName)
	{
		var app = SharedApplication;
		var loop = NSRunLoop.Main;
		var lines = new ConcurrentQueue<string>();
		var endOfInput = false;
		var terminating = false;
		var deadline = DateTime.MaxValue;
		DateTime? quietSince = null;
		loop.Post(() => app.Launch(delegateClassName));
		new Thread(() =>
		{
			for (var line = Console.In.ReadLine(); line != null; line = Console.In.ReadLine())
			{
				lines.Enqueue(line);
				loop.Wake();
			}

			endOfInput = true;
			loop.Wake();
		}) { IsBackground = true }.Start();

		// Done after 300 ms without queued work, background tasks or (unless terminating) pending async work,
		// or 5 s after terminate, 15 s after the end of input.
		bool Finished()
		{
			deadline = deadline == DateTime.MaxValue ? DateTime.UtcNow.AddSeconds(15) : deadline;
			var busy = loop.HasQueuedWork || app.BackgroundTaskCount > 0 || (!terminating && loop.PendingOperations > 0);
			quietSince = busy ? null : quietSince ?? DateTime.UtcNow;
			return DateTime.UtcNow - quietSince >= TimeSpan.FromMilliseconds(300) || DateTime.UtcNow >= deadline;
		}

		bool Step()
		{
			if (terminating || (endOfInput && lines.IsEmpty))
			{
				return Finished();
			}

			if (app.Delegate == null || loop.HasQueuedWork || !lines.TryDequeue(out var line))
			{
				return false;
			}

			var command = line.Trim().Split(' ')[0];
			if (command == "push")
			{
				app.ReceivePush(line.Trim().Substring(4));
			}
			else if (command == "background")
			{
				app._inBackground = true;
				app.Delegate.DidEnterBackground(app);
			}
			else if (command == "terminate")
			{
				app.Delegate.WillTerminate(app);
				terminating = true;
				deadline = DateTime.UtcNow.AddSeconds(5);
			}
			else if (command.Length > 0)
			{
				Console.Error.WriteLine($"[iOS] unknown host event: {line}");
			}

			return false;
		}

		// Returns once Step reports done, unlike UIKit's UIApplication.Main, which never returns.
		loop.Run(Step, DateTime.MaxValue);
	}

	void Launch(string delegateClassName)
	{
		var type = AppAssemblies.FindRegistered(delegateClassName, typeof(UIApplicationDelegate))
			?? throw new InvalidOperationException($"Unable to find the application delegate class '{delegateClassName}'.");
		Delegate = (UIApplicationDelegate)Activator.CreateInstance(type, true);
		var storyboard = NSBundle.MainBundle.InfoDictionary[new NSString("UIMainStoryboardFile")]?.ToString();
		var window = string.IsNullOrEmpty(storyboard) ? null : new UIWindow { RootViewController = UIStoryboard.FromName(storyboard, null).InstantiateInitialViewController() };
		if (window != null)
		{
			Delegate.Window = window;
		}

		Delegate.FinishedLaunching(this, null);
		if (KeyWindow == null)
		{
			window?.MakeKeyAndVisible();
		}
	}

	// In the foreground an alert goes to the notification center's delegate first.
	void ReceivePush(string json)
	{
		NSDictionary userInfo;
		try
		{
			using var doc = JsonDocument.Parse(json);
			userInfo = NSDictionary.FromJson(doc.RootElement) as NSDictionary ?? throw new JsonException("not a JSON object");
		}
		catch (JsonException ex)
		{
			Console.Error.WriteLine($"[iOS] bad push payload: {ex.Message}");
			return;
		}

		var alert = userInfo.ValueForKeyPath(new NSString("aps.alert"));
		var center = UNUserNotificationCenter.Current;
		if (alert != null && center.Delegate != null && !_inBackground)
		{
			var notification = new UNNotification { Request = new UNNotificationRequest { Content = new UNNotificationContent { UserInfo = userInfo } } };
			center.Delegate.WillPresentNotification(center, notification, options => Console.WriteLine($"[iOS] presented: {options}"));
		}

		Delegate.DidReceiveRemoteNotification(this, userInfo, result => Console.WriteLine($"[iOS] remote notification handled: {result}"));
	}
}

public class UIApplicationDelegate : NSObject
{
	public virtual UIWindow Window { get; set; }
	public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) => true;

	public virtual void DidEnterBackground(UIApplication application)
	{
	}

	public virtual void WillTerminate(UIApplication application)
	{
	}

	public virtual void ReceivedRemoteNotification(UIApplication application, NSDictionary userInfo)
	{
	}

	// Without an override iOS calls ReceivedRemoteNotification.
	public virtual void DidReceiveRemoteNotification(UIApplication application, NSDictionary userInfo, Action<UIBackgroundFetchResult> completionHandler)
	{
		ReceivedRemoteNotification(application, userInfo);
	}

	public virtual void RegisteredForRemoteNotifications(UIApplication application, NSData deviceToken)
	{
	}

	public virtual void FailedToRegisterForRemoteNotifications(UIApplication application, NSError error)
	{
	}

	public virtual void ReceivedLocalNotification(UIApplication application, UILocalNotification notification)
	{
	}
}

public class UIDevice : NSObject
{
	public static UIDevice CurrentDevice { get; } = new UIDevice();
	public string SystemName => "iOS";
	public string SystemVersion => DeviceFacts.SystemVersion;
	public bool CheckSystemVersion(int major, int minor) => NSProcessInfo.ProcessInfo.IsOperatingSystemAtLeastVersion(new NSOperatingSystemVersion(major, minor, 0));
}

public class UIScreen : NSObject
{
	public static UIScreen MainScreen { get; } = new UIScreen();
	/// <summary>
	/// A fixed size whatever the device, unlike UIKit, where the bounds depend on the device.
	/// </summary>
	public CGRect Bounds => new CGRect(0, 0, 390, 844);
}

public static class UIKeyboard
{
	public static readonly NSString WillShowNotification = new NSString("UIKeyboardWillShowNotification");
	public static readonly NSString WillHideNotification = new NSString("UIKeyboardWillHideNotification");
	public static readonly NSString FrameBeginUserInfoKey = new NSString("UIKeyboardFrameBeginUserInfoKey");
	public static readonly NSString FrameEndUserInfoKey = new NSString("UIKeyboardFrameEndUserInfoKey");
	public static CGRect FrameBeginFromNotification(NSNotification n) => (n.UserInfo?[FrameBeginUserInfoKey] as NSValue)?.CGRectValue ?? CGRect.Empty;
	public static CGRect FrameEndFromNotification(NSNotification n) => (n.UserInfo?[FrameEndUserInfoKey] as NSValue)?.CGRectValue ?? CGRect.Empty;

	// A 291-point keyboard slides in (out) as a text input gains (loses) focus.
	internal static void Slide(bool show)
	{
		var screen = UIScreen.MainScreen.Bounds;
		var shown = NSValue.FromCGRect(new CGRect(0, screen.Height - 291, screen.Width, 291));
		var hidden = NSValue.FromCGRect(new CGRect(0, screen.Height, screen.Width, 291));
		var info = NSDictionary.FromObjectsAndKeys(new NSObject[] { show ? hidden : shown, show ? shown : hidden }, new NSObject[] { FrameBeginUserInfoKey, FrameEndUserInfoKey });
		NSNotificationCenter.DefaultCenter.PostNotificationName(show ? WillShowNotification : WillHideNotification, null, info);
	}
}

public class UILocalNotification : NSObject
{
	public static readonly NSString DefaultSoundName = new NSString("UILocalNotificationDefaultSoundName");
	public NSDate FireDate { get; set; }
	public NSTimeZone TimeZone { get; set; }
	public string AlertTitle { get; set; }
	public string AlertBody { get; set; }
	public string AlertAction { get; set; }
	public bool HasAction { get; set; }
	public string SoundName { get; set; }
	public nint ApplicationIconBadgeNumber { get; set; }
	public NSDictionary UserInfo { get; set; }
}

public class UIUserNotificationSettings : NSObject
{
	/// <summary>
	/// categories is ignored here; only the types are kept.
	/// </summary>
	public static UIUserNotificationSettings GetSettingsForTypes(UIUserNotificationType types, NSSet categories) => new UIUserNotificationSettings { Types = types };
	public UIUserNotificationType Types { get; private set; }
}

public class UIColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) : NSObject
{
	public static UIColor Clear => new UIColor(0, 0, 0, 0);
	public static UIColor Black => new UIColor(0, 0, 0, 1);
	public static UIColor White => new UIColor(1, 1, 1, 1);
	public static UIColor Blue => new UIColor(0, 0, 1, 1);
	public static UIColor FromRGB(int red, int green, int blue) => new UIColor(red / 255f, green / 255f, blue / 255f, 1);
	public CGColor CGColor { get; } = new CGColor(red, green, blue, alpha);
	public override bool Equals(object obj) => obj is UIColor c && CGColor.Equals(c.CGColor);
	public override int GetHashCode() => CGColor.GetHashCode();
}

public class UIFont : NSObject
{
	public static UIFont SystemFontOfSize(nfloat size) => new UIFont { PointSize = size };
	public static UIFont ItalicSystemFontOfSize(nfloat size) => new UIFont { PointSize = size, IsItalic = true };
	public nfloat PointSize { get; private set; }
	public bool IsItalic { get; private set; }
}

public class UIImage : NSObject
{
	CGColor[] _pixels;

	// Reads the file (a relative path is beside the app); a PNG gives its size.
	public UIImage(string filename)
	{
		var path = Path.Combine(AppContext.BaseDirectory, filename);
		var bytes = File.Exists(path) ? File.ReadAllBytes(path)
			: throw new Exception("Could not initialize an instance of the type 'UIKit.UIImage': the native 'initWithContentsOfFile:' method returned nil.");
		// Only a PNG header is read, so other formats keep a zero Size, and the size stays in
		// pixels, unlike UIKit, which scales it to points for an @2x or @3x file.
		if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
		{
			Size = new CGSize(bytes[18] << 8 | bytes[19], bytes[22] << 8 | bytes[23]);
		}
	}

	UIImage()
	{
	}

	public static UIImage FromFile(string filename) => File.Exists(Path.Combine(AppContext.BaseDirectory, filename)) ? new UIImage(filename) : null;
	internal static UIImage FromContext(CGContext context) => new UIImage { Size = new CGSize(context.Width, context.Height), _pixels = (CGColor[])context.Pixels.Clone() };
	public CGSize Size { get; private set; }

	// Stand-in: the colour drawn at (x, y) in an image context, or null.
	public UIColor ColorAt(int x, int y)
	{
		var c = _pixels?[y * (int)Size.Width + x];
		return c == null ? null : new UIColor(c.Components[0], c.Components[1], c.Components[2], c.Components[3]);
	}
}

public static class UIGraphics
{
	static readonly Stack<CGContext> Contexts = new();

	/// <summary>
	/// opaque and scale are ignored, so one pixel per point is drawn, unlike UIKit, where scale
	/// multiplies the pixel size and zero means the screen's scale.
	/// </summary>
	public static void BeginImageContextWithOptions(CGSize size, bool opaque, nfloat scale) => Contexts.Push(new CGContext(size));
	public static CGContext GetCurrentContext() => Contexts.Count > 0 ? Contexts.Peek() : null;
	public static UIImage GetImageFromCurrentImageContext() => Contexts.Count > 0 ? UIImage.FromContext(Contexts.Peek()) : null;

	public static void EndImageContext()
	{
		if (Contexts.Count > 0)
		{
			Contexts.Pop();
		}
	}
}

public struct UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right)
{
	public nfloat Top = top;
	public nfloat Left = left;
	public nfloat Bottom = bottom;
	public nfloat Right = right;
}

public class UIStringAttributes
{
	public UIColor ForegroundColor { get; set; }
}

[Flags]
public enum UIControlState : ulong
{
	Normal = 0,
	Selected = 4,
}

[Flags]
public enum UIControlEvent : ulong
{
	TouchUpInside = 64,
	ValueChanged = 4096,
	EditingChanged = 131072,
}

public enum UITextAlignment : long
{
	Center = 1,
	Natural = 4,
}

[Flags]
public enum UIDataDetectorType : ulong
{
	None = 0,
}

public enum UIViewContentMode : long
{
	ScaleToFill,
	ScaleAspectFit,
	ScaleAspectFill,
}

public enum UIBackgroundFetchResult : ulong
{
	NewData,
}

[Flags]
public enum UIUserNotificationType : ulong
{
	Badge = 1,
	Sound = 2,
	Alert = 4,
}

public enum UIDocumentPickerMode : ulong
{
	Open = 1,
}

public enum UIBarButtonSystemItem : long
{
	Done = 0,
	FlexibleSpace = 5,
}
