using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Telbera.Cloud.Apps.Providers
{
    /// <summary>
    /// The cloud account service; its settings are kept in the app's preferences.
    /// </summary>
    public class ProvidersManager
    {
        private const string AdfsUserKey = "ADFSUser";

        private ProvidersManager()
        {
        }

        public static ProvidersManager Instance { get; } = new ProvidersManager();

        public Task<string> GetADFSUserNameAsync()
        {
            return Task.FromResult(Preferences.Get(AdfsUserKey, string.Empty));
        }

        public Task AddSettingAsync(string key, string value)
        {
            Preferences.Set(key, value);
            return Task.CompletedTask;
        }

        /// <summary>
        /// True when an ADFS user is stored.
        /// </summary>
        public Task<bool> IsLoggedInAsync()
        {
            return Task.FromResult(!string.IsNullOrEmpty(Preferences.Get(AdfsUserKey, string.Empty)));
        }

        /// <summary>
        /// Signs out locally by emptying the stored ADFS user; no server is called.
        /// </summary>
        public void OfflineCloudPortableSignout()
        {
            Preferences.Set(AdfsUserKey, string.Empty);
        }
    }
}
