// Stand-in for Xamarin.iOS CoreFoundation: the run loop a reachability is scheduled on (the main run loop).
using Foundation;

namespace CoreFoundation;

public class CFRunLoop
{
	public static CFRunLoop Main { get; } = new CFRunLoop();
	public static NSString ModeDefault { get; } = new NSString("kCFRunLoopDefaultMode");
}
