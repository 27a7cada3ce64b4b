// Stand-in for Xamarin.iOS CoreFoundation: the run loop handles a reachability is scheduled on (all are the main run loop).
using Foundation;

namespace CoreFoundation;

public class CFRunLoop
{
    CFRunLoop()
    {
    }

    public static CFRunLoop Main { get; } = new CFRunLoop();
    public static CFRunLoop Current => Main;
    public static NSString ModeDefault { get; } = new NSString("kCFRunLoopDefaultMode");
}
