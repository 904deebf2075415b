namespace UpdaterServiceUtility.Models
{
    /// <summary>
    /// MessageTypes
    /// </summary>
    /// <remarks>
    /// Note that MessageType.Disconnect has a counterpart in the client - commondefs.h in
    /// shared/base. These must match.
    /// </remarks>
    public enum MessageType
    {
        /// <summary>
        /// The numbers are part of the wire protocol shared with the client, and 1 is left unused.
        /// Never renumber a member; append new ones instead.
        /// </summary>
        Error = 0,
        InstallationTriggerStatus = 2,
        Disconnect = 3,
        CheckForUpdates = 4,
        StartAppProtectionSvc = 5,
        UpdateShellForDesktopLock = 6,
        StartDataProtectionSvc = 7,
        StopDataProtectionSvc = 8,
        InstallPlugins = 9,
        AdpInfoFromCeb = 10,
        AdpHealthCheck = 11,
        InstallSpecifiedPluginsOnly = 12,
        InstallDataProtectionDrivers=13,
        LaunchCDFCollector = 14,
        StopCDFCollector = 15,
        RepairAuthManagerCOMRegistration = 16,
    }
}
