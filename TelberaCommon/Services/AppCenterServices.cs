using Microsoft.AppCenter.Analytics;
using Telbera.Common.Interfaces;

namespace Telbera.Common.Services
{
    /// <summary>
    /// Gives the tracker that sends events to App Center analytics.
    /// </summary>
    public static class AppCenterServices
    {
        private static readonly ITracker _tracker = new AnalyticsTracker();

        public static ITracker GetTracker()
        {
            return _tracker;
        }

        private sealed class AnalyticsTracker : ITracker
        {
            public void Track(string eventName)
            {
                Analytics.TrackEvent(eventName);
            }
        }
    }
}
