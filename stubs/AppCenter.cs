// Stand-in for Microsoft.AppCenter.Analytics (App Center analytics): each event is printed instead of sent.
using System;

namespace Microsoft.AppCenter.Analytics;

public static class Analytics
{
	public static void TrackEvent(string name) => Console.WriteLine($"[AppCenter] event: {name}");
}
