namespace Shared
{
    public static class Actions
    {
        /// <summary>
        /// These strings are sent between processes, so any change must be made on both sides.
        /// </summary>
        public const string AddStore = "AddStore";
        public const string UpdateResources = "UpdateResources";
        public const string CheckForUpdates = "CheckForUpdates";
        public const string ExitSelfservice = "ExitSelfservice";
    }
}
