// Stand-in for Microsoft.AppCenter.Analytics (App Center analytics): each event is printed instead of sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics;

public static class Analytics
{
    public static void TrackEvent(string name, IDictionary<string, string> properties = null)
    {
        var extra = properties == null || properties.Count == 0 ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
        Console.WriteLine($"[AppCenter] event: {name}{extra}");
    }
}
