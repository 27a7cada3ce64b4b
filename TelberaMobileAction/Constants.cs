namespace Telbera.MobileAction
{
    /// <summary>
    /// Setting keys shared by the app and its hosts; each value is its own name.
    /// </summary>
    public static class Constants
    {
        public const string IsDisableEventTrigger = nameof(IsDisableEventTrigger);
        public const string IsEnableTripTracking = nameof(IsEnableTripTracking);
        public const string IsRunEventTrigger = nameof(IsRunEventTrigger);
        public const string IsHandleLogout = nameof(IsHandleLogout);
        public const string CommandType = nameof(CommandType);
        public const string IsAllDataLoaded = nameof(IsAllDataLoaded);
        public const string ADFSUser = nameof(ADFSUser);
        public const string CloudBaseUrl = "TelberaCloudBaseUrl";
    }
}
