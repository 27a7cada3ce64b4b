using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace Telbera.Common.ADFS
{
    /// <summary>
    /// ADFS sign-in state: ADAL's shared token cache.
    /// </summary>
    public class AdfsSignIn
    {
        private AdfsSignIn()
        {
        }

        public static AdfsSignIn Instance { get; } = new AdfsSignIn();

        public TokenCache TokenCache { get; } = TokenCache.DefaultShared;

        /// <summary>
        /// Removes every cached ADAL token.
        /// </summary>
        public Task SignOutAsync()
        {
            TokenCache.Clear();
            return Task.CompletedTask;
        }
    }
}
