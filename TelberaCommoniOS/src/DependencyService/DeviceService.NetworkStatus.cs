using System;

namespace Telbera.Common.iOS.DependencyService
{
    public partial class DeviceService
    {
        public event EventHandler NetworkStatusChanged;

        /// <summary>
        /// Lets the app know that the reachability of the watched host changed.
        /// </summary>
        void OnNetworkStatusChanged()
        {
            NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
