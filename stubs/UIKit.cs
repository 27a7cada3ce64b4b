// Stand-in for Xamarin.iOS UIKit (application level): UIApplication and its host (UIApplication.Main plays iOS: run
// loop, delegate, Info.plist, main storyboard, then host events from standard input), the application delegate,
// device facts, keyboard notifications, local notifications, colours, fonts, images, image contexts and enums.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using CoreGraphics;
using Foundation;
using UserNotifications;

namespace UIKit;

// Stand-in: the facts of the simulated device; every member that depends on one reads it here, and tests may set them.
public static class DeviceFacts
{
    public static string SystemVersion = "15.0";
    public static string LocaleIdentifier = "en_US";
    public static bool NetworkAvailable = true;
    public static bool NotificationsAllowed = true;
}

public enum UIApplicationState : long
{
    Active,
    Inactive,
    Background,
}

public class UIApplication : NSObject
{
    static readonly Lazy<UIApplication> Shared = new Lazy<UIApplication>(() => new UIApplication());
    readonly List<UIWindow> _windows = new();
    readonly List<UILocalNotification> _scheduled = new();
    readonly HashSet<nint> _backgroundTasks = new();
    nint _lastTaskId;
    nint _badge;
    UIWindow _keyWindow;

    public static UIApplication SharedApplication => Shared.Value;
    public UIApplicationDelegate Delegate { get; set; }
    public UIApplicationState ApplicationState { get; internal set; }
    public UIWindow KeyWindow => _keyWindow ?? Delegate?.Window;
    public UIWindow[] Windows => _windows.ToArray();
    public UILocalNotification[] ScheduledLocalNotifications => Locked(_scheduled, () => _scheduled.ToArray());

    // Stand-in: background tasks begun and not yet ended.
    public int BackgroundTaskCount => Locked(_backgroundTasks, () => _backgroundTasks.Count);

    public nint ApplicationIconBadgeNumber
    {
        get => _badge;
        set
        {
            _badge = value;
            Console.WriteLine($"[iOS] badge: {value}");
        }
    }

    static T Locked<T>(object gate, Func<T> func)
    {
        lock (gate)
        {
            return func();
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
        Console.WriteLine($"[iOS] open URL: {url.AbsoluteString}");
        return true;
    }

    // APNs answers on the run loop with a device token of 32 random bytes.
    public void RegisterForRemoteNotifications()
    {
        var token = NSData.FromArray(RandomNumberGenerator.GetBytes(32));
        NSRunLoop.Main.Post(() => Delegate?.RegisteredForRemoteNotifications(this, token));
    }

    public void RegisterUserNotificationSettings(UIUserNotificationSettings notificationSettings) =>
        Console.WriteLine($"[iOS] authorization asked: {notificationSettings.Types}");

    public void ScheduleLocalNotification(UILocalNotification notification)
    {
        lock (_scheduled)
        {
            _scheduled.Add(notification);
        }

        Console.WriteLine($"[iOS] local notification scheduled: title={notification.AlertTitle ?? notification.AlertAction}, body={notification.AlertBody}, badge={notification.ApplicationIconBadgeNumber}, sound={notification.SoundName}");
    }

    public void CancelAllLocalNotifications() => Locked(_scheduled, () => _scheduled.RemoveAll(n => true));
    public nint BeginBackgroundTask(Action backgroundTimeExpired) => Locked(_backgroundTasks, () => _backgroundTasks.Add(++_lastTaskId) ? _lastTaskId : 0);

    public void EndBackgroundTask(nint taskId)
    {
        if (Locked(_backgroundTasks, () => _backgroundTasks.Remove(taskId)))
        {
            Console.WriteLine($"[iOS] background task {taskId} ended");
        }
    }

    // Plays iOS: on the main run loop it creates the delegate registered under delegateClassName, gives it the main
    // storyboard's window and launches it; then it handles the host events read from standard input, one a line
    // (push <APNs JSON>, background, terminate), running the run loop in between; returns after terminate or end of input.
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

        // After terminate (5 s at most): until no queued work or background task is left; after the end of input
        // (15 s at most): until no queued work, background task or pending async work is left.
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
                app.ApplicationState = UIApplicationState.Background;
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

        loop.Run(Step, DateTime.MaxValue);
    }

    void Launch(string delegateClassName)
    {
        var type = AppAssemblies.FindRegistered(delegateClassName, typeof(UIApplicationDelegate))
            ?? throw new InvalidOperationException($"Unable to find the application delegate class '{delegateClassName}'.");
        Delegate = (UIApplicationDelegate)Activator.CreateInstance(type, true);
        var storyboard = NSBundle.MainBundle.InfoDictionary["UIMainStoryboardFile"]?.ToString();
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

    // In the foreground a notification with an alert goes to the notification center's delegate first.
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
        if (alert != null && center.Delegate != null && ApplicationState == UIApplicationState.Active)
        {
            var alertDict = alert as NSDictionary;
            var content = new UNNotificationContent
            {
                Title = alertDict?["title"]?.ToString() ?? "",
                Body = alertDict == null ? alert.ToString() : alertDict["body"]?.ToString() ?? "",
                UserInfo = userInfo,
            };
            var notification = new UNNotification { Request = new UNNotificationRequest { Identifier = Guid.NewGuid().ToString(), Content = content } };
            center.Delegate.WillPresentNotification(center, notification, options => Console.WriteLine($"[iOS] presented: {options}"));
        }

        Delegate.DidReceiveRemoteNotification(this, userInfo, result => { });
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

    // A 291-point keyboard slides in (out) at the bottom of the screen as a text input gains (loses) focus.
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
    public static UIUserNotificationSettings GetSettingsForTypes(UIUserNotificationType types, NSSet categories) => new UIUserNotificationSettings { Types = types };
    public UIUserNotificationType Types { get; private set; }
}

public class UIColor : NSObject
{
    readonly nfloat[] _rgba;

    public UIColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
    {
        _rgba = new[] { red, green, blue, alpha };
    }

    public static UIColor Clear => new UIColor(0, 0, 0, 0);
    public static UIColor Black => new UIColor(0, 0, 0, 1);
    public static UIColor White => new UIColor(1, 1, 1, 1);
    public static UIColor Blue => new UIColor(0, 0, 1, 1);
    public static UIColor FromRGB(int red, int green, int blue) => new UIColor(red / 255f, green / 255f, blue / 255f, 1);
    public static UIColor FromRGBA(nfloat red, nfloat green, nfloat blue, nfloat alpha) => new UIColor(red, green, blue, alpha);
    public CGColor CGColor => new CGColor(_rgba[0], _rgba[1], _rgba[2], _rgba[3]);
    public override bool Equals(object obj) => obj is UIColor c && CGColor.Equals(c.CGColor);
    public override int GetHashCode() => CGColor.GetHashCode();
    public override string Description => "UIExtendedSRGBColorSpace " + string.Join(" ", _rgba);

    public void GetRGBA(out nfloat red, out nfloat green, out nfloat blue, out nfloat alpha)
    {
        red = _rgba[0];
        green = _rgba[1];
        blue = _rgba[2];
        alpha = _rgba[3];
    }
}

public class UIFont : NSObject
{
    public static UIFont SystemFontOfSize(nfloat size) => new UIFont { PointSize = size };
    public static UIFont BoldSystemFontOfSize(nfloat size) => new UIFont { PointSize = size, IsBold = true };
    public static UIFont ItalicSystemFontOfSize(nfloat size) => new UIFont { PointSize = size, IsItalic = true };
    public nfloat PointSize { get; private set; }

    // Stand-in: the font's traits.
    public bool IsBold { get; private set; }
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

    // Stand-in: the colour drawn at (x, y) of an image made in an image context (null where nothing was drawn).
    public UIColor ColorAt(int x, int y)
    {
        var c = _pixels?[y * (int)Size.Width + x];
        return c == null ? null : new UIColor(c.Components[0], c.Components[1], c.Components[2], c.Components[3]);
    }
}

public static class UIGraphics
{
    static readonly Stack<CGContext> Contexts = new();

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

public struct UIEdgeInsets
{
    public nfloat Top;
    public nfloat Left;
    public nfloat Bottom;
    public nfloat Right;

    public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right)
    {
        Top = top;
        Left = left;
        Bottom = bottom;
        Right = right;
    }
}

public class UIStringAttributes
{
    public UIColor ForegroundColor { get; set; }
}

[Flags]
public enum UIControlState : ulong
{
    Normal = 0,
    Highlighted = 1,
    Disabled = 2,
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
    Left,
    Center,
    Right,
    Justified,
    Natural,
}

[Flags]
public enum UIDataDetectorType : ulong
{
    None = 0,
    PhoneNumber = 1,
    Link = 2,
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
    NoData,
    Failed,
}

[Flags]
public enum UIUserNotificationType : ulong
{
    None = 0,
    Badge = 1,
    Sound = 2,
    Alert = 4,
}

public enum UIDocumentPickerMode : ulong
{
    Import,
    Open,
}

public enum UIDatePickerMode : long
{
    Time,
    Date,
    DateAndTime,
}

public enum UIBarButtonSystemItem : long
{
    Done = 0,
    FlexibleSpace = 5,
}
