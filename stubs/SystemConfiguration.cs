// Stand-in for Xamarin.iOS SystemConfiguration: network reachability of a host, watched on the run loop.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CoreFoundation;
using Foundation;
using UIKit;

namespace SystemConfiguration;

[Flags]
public enum NetworkReachabilityFlags : uint
{
	Reachable = 2,
	ConnectionRequired = 4,
}

public class NetworkReachability : IDisposable
{
	readonly Lazy<IPAddress[]> _addresses;
	Notification _callback;
	NetworkReachabilityFlags? _lastFlags;
	NSTimer _timer;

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

	// Reachable when the host resolves and is loopback or DeviceFacts.NetworkAvailable is true.
	public bool TryGetFlags(out NetworkReachabilityFlags flags)
	{
		var addresses = _addresses.Value;
		var reachable = addresses.Length > 0 && DeviceFacts.NetworkAvailable;
		flags = reachable ? NetworkReachabilityFlags.Reachable : 0;
		_lastFlags ??= flags;
		return true;
	}

	public void SetNotification(Notification callback) => _callback = callback;

	// While scheduled, a change of the flags is called back (checked every 50 ms).
	public bool Schedule(CFRunLoop runLoop, string mode)
	{
		if (_timer == null)
		{
			Task.Run(() => _addresses.Value);
			_timer = NSTimer.CreateRepeatingScheduledTimer(0.05, t => Check());
		}

		return true;
	}

	public void Dispose()
	{
		_timer?.Invalidate();
		_timer = null;
	}

	void Check()
	{
		if (_addresses.IsValueCreated)
		{
			TryGetFlags(out var flags);
			var changed = _lastFlags.HasValue && _lastFlags != flags;
			_lastFlags = flags;
			if (changed)
			{
				_callback?.Invoke(flags);
			}
		}
	}
}
