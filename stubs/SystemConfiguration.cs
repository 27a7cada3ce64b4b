// Stand-in for Xamarin.iOS SystemConfiguration: network reachability of a host, watched on the run loop. A host is
// reachable when it resolves (System.Net.Dns, once) and DeviceFacts.NetworkAvailable is true; loopback always is.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CoreFoundation;
using Foundation;
using UIKit;

namespace SystemConfiguration;

[Flags]
public enum NetworkReachabilityFlags : uint
{
    Reachable = 2,
    ConnectionRequired = 4,
    IsLocalAddress = 65536,
    IsDirect = 131072,
    IsWWAN = 262144,
}

public enum StatusCode
{
    OK = 0,
}

public class NetworkReachability : IDisposable
{
    readonly Lazy<IPAddress[]> _addresses;
    Notification _callback;
    NetworkReachabilityFlags? _lastFlags;
    bool _scheduled;

    public delegate void Notification(NetworkReachabilityFlags flags);

    public NetworkReachability(string address)
    {
        _addresses = new Lazy<IPAddress[]>(() =>
        {
            try
            {
                return Dns.GetHostAddresses(address);
            }
            catch (Exception ex) when (ex is SocketException || ex is ArgumentException)
            {
                return Array.Empty<IPAddress>();
            }
        });
    }

    public bool TryGetFlags(out NetworkReachabilityFlags flags)
    {
        flags = 0;
        var addresses = _addresses.Value;
        if (addresses.Length > 0 && addresses.All(IPAddress.IsLoopback))
        {
            flags = NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.IsLocalAddress | NetworkReachabilityFlags.IsDirect;
        }
        else if (addresses.Length > 0 && DeviceFacts.NetworkAvailable)
        {
            flags = NetworkReachabilityFlags.Reachable;
        }

        return true;
    }

    public StatusCode SetNotification(Notification callback)
    {
        _callback = callback;
        return StatusCode.OK;
    }

    public bool Schedule() => Schedule(CFRunLoop.Current, CFRunLoop.ModeDefault);

    // While scheduled, each run loop pass compares the flags and calls back when they change.
    public bool Schedule(CFRunLoop runLoop, string mode)
    {
        if (!_scheduled)
        {
            _scheduled = true;
            System.Threading.Tasks.Task.Run(() => _addresses.Value);
            NSRunLoop.Main.AddSource(Check);
        }

        return true;
    }

    public bool Unschedule() => Unschedule(CFRunLoop.Current, CFRunLoop.ModeDefault);

    public bool Unschedule(CFRunLoop runLoop, string mode)
    {
        _scheduled = false;
        NSRunLoop.Main.RemoveSource(Check);
        return true;
    }

    void Check()
    {
        if (!_addresses.IsValueCreated)
        {
            return;
        }

        TryGetFlags(out var flags);
        var changed = _lastFlags.HasValue && _lastFlags != flags;
        _lastFlags = flags;
        if (changed)
        {
            _callback?.Invoke(flags);
        }
    }

    public void Dispose()
    {
        Unschedule();
    }
}
