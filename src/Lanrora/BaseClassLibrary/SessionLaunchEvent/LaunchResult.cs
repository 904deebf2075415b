/*
 * Lists launch-step outcomes, together with the event type and what set off a launch. Members are
 * numbered from 0 in declaration order, so adding one anywhere except the end renumbers everything
 * after it. This matters wherever the number, rather than the name, is stored or compared.
 */
namespace Lanrora.BaseClassLibrary.SessionLaunchEvent
{
    /// <summary>
    /// The outcome of a launch step. Each member needs its entry in LaunchResultInfo's map.
    /// </summary>
    public enum LaunchResult
    {
        Success,
        CouldNotContactStore,
        Cancelled,
        CertificateError,
        AppRemoved,
        UnavailableDesktop,
        NotLicensed,
        CouldNotConnectToWorkstation,
        WorkstationInMaintenance,
        SessionLimitExceeded,
        Error,
        /// <summary>
        /// Not every member is a failure: IcaFileDownloadStart through LaunchStartTime name stages
        /// that were reached, placed among the errors.
        /// </summary>
        IcaFileDownloadStart,
        ConnectionLeaseLaunchStart,
        ReconnectionStarted,
        IcaHandOverToHDX,
        LaunchStartTime,
        ResourceDisabled,
        ResourceNotFound,
        IcaFileLaunchError,
        IcaFileRetrieveError,
        CouldNotFindStore,
        NotDownloaded,
        PassthroughClientError,
        AuthCancelled,
        NoCredentials,
        CCMInitFailed,
        CCMLoadFailed,
        AppExiting,
        UTFConversionFailed,
        InvalidIcaParams,
        CCMError,
        NoConnectionToVda,
        PrepareResultFailed,
        PrepareResultOverload,
        PrepareResultCredsNotSupported,
        ProtocolMismatch,
        MaxTotalInstancesExceeded,
        MaxPerUserInstancesExceeded,
        MaxPerMachineInstancesExceeded,
        MaxPerEntitlementInstancesExceeded,
        UnavailableAppProtectedDesktop,
        MachinePowerOffInProgress,
        NoMachineToRestart,
        MachinePowerOffFailed,
        ApplicationDisabled,
        GeneralFail,
        NoSessionToReconnect,
        SpinUpFailed,
        RequestTimeout,
        /// <summary>
        /// The trailing comma is allowed. A new member belongs after NetworkError so that the
        /// numbers above stay as they are.
        /// </summary>
        NetworkError,
    }

    /// <summary>
    /// Sent lower-cased as the event's type.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Lower-cased when sent, so Connect goes out as connect and Disconnect as disconnect.
        /// </summary>
        Connect,
        Disconnect
    }

    public enum LaunchTrigger
    {
        User,
        PersistentICA
    }
}
