// Stand-in for Xamarin.iOS UserNotifications: the notification center, its delegate and authorization.
using System;
using Foundation;
using UIKit;

namespace UserNotifications;

[Flags]
public enum UNAuthorizationOptions : ulong
{
	Badge = 1,
	Sound = 2,
	Alert = 4,
}

[Flags]
public enum UNNotificationPresentationOptions : ulong
{
	None = 0,
	Sound = 2,
	Alert = 4,
}

public class UNNotificationContent : NSObject
{
	public NSDictionary UserInfo { get; internal set; }
}

public class UNNotificationRequest : NSObject
{
	public UNNotificationContent Content { get; internal set; }
}

public class UNNotification : NSObject
{
	public UNNotificationRequest Request { get; internal set; }
}

public class UNUserNotificationCenterDelegate : NSObject
{
	// Without an override iOS does not show a notification that arrives in the foreground.
	public virtual void WillPresentNotification(UNUserNotificationCenter center, UNNotification notification, Action<UNNotificationPresentationOptions> completionHandler)
	{
		completionHandler(UNNotificationPresentationOptions.None);
	}
}

public class UNUserNotificationCenter : NSObject
{
	public static UNUserNotificationCenter Current { get; } = new UNUserNotificationCenter();
	public UNUserNotificationCenterDelegate Delegate { get; set; }

	// The answer (DeviceFacts.NotificationsAllowed) comes back on the run loop.
	public void RequestAuthorization(UNAuthorizationOptions options, Action<bool, NSError> completionHandler)
	{
		Console.WriteLine($"[iOS] authorization asked: {options}");
		var allowed = DeviceFacts.NotificationsAllowed;
		NSRunLoop.Main.Post(() => completionHandler(allowed, null));
	}
}
