/*
 * Lets any string be logged as information by calling message.LogInformation().
 */
using Telbera.Common.Logger;

namespace Telbera.MobileAction.Helpers
{
    public static class LoggerExtensions
    {
        public static void LogInformation(this string message)
        {
            Logger.LogInfo(message);
        }
    }
}
