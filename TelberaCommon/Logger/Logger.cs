using System;

namespace Telbera.Common.Logger
{
    /// <summary>
    /// Writes one line per entry to standard output: "[Error] ..." or "[Info] ...".
    /// </summary>
    public static class Logger
    {
        public static void LogError(Exception ex)
        {
            LogError(ex == null ? string.Empty : $"{ex.GetType().FullName}: {ex.Message}");
        }

        public static void LogError(string message)
        {
            Console.Out.WriteLine("[Error] " + message);
        }

        public static void LogInfo(string message)
        {
            Console.Out.WriteLine("[Info] " + message);
        }
    }
}
