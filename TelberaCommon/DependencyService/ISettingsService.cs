/*
 * Contract giving the OS version and saving key-value settings.
 */
using System.Collections.Generic;

namespace Telbera.Common.DependencyService
{
    public interface ISettingsService
    {
        string OsVersion { get; }

        void SaveSettings(Dictionary<string, string> settings);
    }
}
