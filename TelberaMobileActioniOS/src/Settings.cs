using System;
using Telbera.Cloud.Apps.Providers;
using Telbera.Common.ADFS;
using Foundation;

namespace Telbera.MobileAction.iOS
{
    public class Settings
    {
        const string IsADFSCacheClear = "IsADFSCacheClear";

        /// <summary>
        /// The token clear and the sign-out are not awaited, so the IsADFSCacheClear flag is set
        /// before they finish.
        /// </summary>
        public void ClearAdfsCache()
        {
            //  Clear normal tokens for ADFS that we save into the shared preferences
            // and the authority and username
            ClearAdfsToken();

            //  Clear any ADAL cached tokens
            AdfsSignIn.Instance.SignOutAsync();

            // Clearing cookies for Multi-factor authentication
            NSUserDefaults.StandardUserDefaults.SetBool(true, IsADFSCacheClear);
        }

        /// <summary>
        /// async void: callers cannot observe its errors or completion.
        /// </summary>
        async void ClearAdfsToken()
        {
            await ProvidersManager.Instance.GetADFSUserNameAsync();
            await ProvidersManager.Instance.AddSettingAsync(Constants.ADFSUser, "");
        }

    }
}
