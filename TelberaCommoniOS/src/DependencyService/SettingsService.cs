/*
 * Reports the OS name and version and writes string settings into the standard user defaults.
 */
using System.Collections.Generic;
using Telbera.Common.DependencyService;
using Telbera.Common.iOS.DependencyService;
using Foundation;
using UIKit;
using Xamarin.Forms;

[assembly: Dependency(typeof(SettingsService))]
namespace Telbera.Common.iOS.DependencyService
{
    public class SettingsService : ISettingsService
    {
        public string OsVersion
        {
            get { return UIDevice.CurrentDevice.SystemName + " " + UIDevice.CurrentDevice.SystemVersion; }
        }

        public void SaveSettings(Dictionary<string, string> settings)
        {
            var userDefaults = NSUserDefaults.StandardUserDefaults;

            // Each value is stored under its key, replacing any earlier value for that key; an
            // empty dictionary writes nothing.
            foreach (KeyValuePair<string, string> entry in settings)
            {
                    userDefaults.SetString(entry.Value, entry.Key);
            }

            // Synchronize writes the pending changes to storage at once.
            userDefaults.Synchronize();
        }
    }
}
