/*
 * Turns a LaunchResult into the code and message pair that session launch analytics report. The
 * constructor looks the value up in a fixed static table and fills Code and Message.
 * SetErrorCodeForTheMessage can then rewrite Message to carry a detailed error code, while Code
 * keeps the table value. SessionLaunchAnalyticsProperties.ToDictionary builds a fresh instance on
 * each call, so the suffix is added only once per call there. An unmapped result throws;
 * SendSessionLaunchPOIStatusCasEvent catches that, logs it, sends no event and returns false.
 */
using Analytics;
using System.Collections.Generic;

namespace Lanrora.BaseClassLibrary.SessionLaunchEvent
{
    /// <summary>
    /// Represents the result information for a session launch, including a code and a message.
    /// </summary>
    public class LaunchResultInfo
    {
        /// <summary>
        /// A dictionary mapping each <see cref="LaunchResult"/> enum value to its corresponding code and message.
        /// </summary>
        private static readonly Dictionary<LaunchResult, (string Code, string Message)> LaunchResultMap = new Dictionary<LaunchResult, (string Code, string Message)>
        {
            // The index-initializer syntax assigns through the indexer, so listing the same
            // LaunchResult twice keeps the last pair instead of failing at startup. Any enum value
            // left out of this table makes construction throw. Codes come in two families: CWA-
            // prefixed entries mark ICA download and launch stages, and PRELAUNCH_ERR- entries
            // mark pre-launch failures. Error and GeneralFail share the same message text but
            // report different codes, so only the code tells them apart downstream.
            [LaunchResult.Success] = ("CWA-ICADOWNLOAD_SUCCESS", "ICA file downloaded successfully."),
            [LaunchResult.CouldNotContactStore] = ("CWA-ICADOWNLOAD_ERR_00001", "Unable to connect to store due to no response."),
            [LaunchResult.Cancelled] = ("CWA-ICADOWNLOAD_ERR_00002", "User has cancelled the session launch."),
            [LaunchResult.CertificateError] = ("CWA-ICADOWNLOAD_ERR_00003", "Unable to connect to store. Ensure that the server certificates are valid."),
            [LaunchResult.AppRemoved] = ("CWA-ICADOWNLOAD_ERR_00004", "The resource to launch either does not exist, not enabled or not visible to user."),
            [LaunchResult.UnavailableDesktop] = ("CWA-ICADOWNLOAD_ERR_00005", "No workstations are available for this request."),
            [LaunchResult.NotLicensed] = ("CWA-ICADOWNLOAD_ERR_00006", "The server does not have the required license to perform the requested activity."),
            [LaunchResult.CouldNotConnectToWorkstation] = ("CWA-ICADOWNLOAD_ERR_00007", "Server has refused connection to workstation."),
            [LaunchResult.WorkstationInMaintenance] = ("CWA-ICADOWNLOAD_ERR_00008", "The requested workstation is under maintenance and is unavailable for use."),
            [LaunchResult.SessionLimitExceeded] = ("CWA-ICADOWNLOAD_ERR_00009", "Maximum session limit reached."),
            [LaunchResult.Error] = ("CWA-ICADOWNLOAD_ERR_00010", "General error that cannot be further specified."),
            [LaunchResult.IcaFileDownloadStart] = ("CWA-ICADOWNLOAD_START", "ICA file download started."),
            [LaunchResult.ConnectionLeaseLaunchStart] = ("CWA-CL-LAUNCH-START", "Connection lease Launch started."),
            [LaunchResult.ReconnectionStarted] = ("CWA-RECONNECT-START", "Reconnection to disconnected session started."),
            [LaunchResult.IcaHandOverToHDX] = ("CWA-ICA-HANDOVER-TO-HDX", "ICA file handed over to HDX."),
            [LaunchResult.LaunchStartTime] = ("CWA-LAUNCH-START", "Resource launch started."),
            [LaunchResult.ResourceDisabled] = ("PRELAUNCH_ERR-10011", "Resource is disabled."),
            [LaunchResult.ResourceNotFound] = ("PRELAUNCH_ERR-10025", "Resource was removed by your administrator."),
            [LaunchResult.IcaFileLaunchError] = ("PRELAUNCH_ERR-10014", "Failed to start ICA file.(Unable to launch using CCM)"),
            [LaunchResult.IcaFileRetrieveError] = ("PRELAUNCH_ERR-10015", "Failed to retrieve ICA file."),
            [LaunchResult.CouldNotFindStore] = ("PRELAUNCH_ERR-10003", "Store configuration could not be found"),
            [LaunchResult.NotDownloaded] = ("PRELAUNCH_ERR-10004", "Failed to download resource."),
            [LaunchResult.PassthroughClientError] = ("PRELAUNCH_ERR-10007", "You are already connected to this resource."),
            [LaunchResult.AuthCancelled] = ("PRELAUNCH_ERR-10017", "Credentials Expired and User canceled Obrotro Workspace authentication."),
            [LaunchResult.NoCredentials] = ("PRELAUNCH_ERR-10001", "Valid credentials are unavailable."),
            [LaunchResult.CCMInitFailed] = ("PRELAUNCH_ERR-10026", "CCM initialization failed."),
            [LaunchResult.CCMLoadFailed] = ("PRELAUNCH_ERR-10027", "CCMSdk.dll load failed."),
            [LaunchResult.AppExiting] = ("PRELAUNCH_ERR-10028", "Application is exiting."),
            [LaunchResult.UTFConversionFailed] = ("PRELAUNCH_ERR-10029", "UTF conversion failed."),
            [LaunchResult.InvalidIcaParams] = ("PRELAUNCH_ERR-10030", "Invalid ICA parameters."),
            [LaunchResult.CCMError] = ("PRELAUNCH_ERR-10031", "CCM error occurred."),
            [LaunchResult.NoConnectionToVda] = ("PRELAUNCH_ERR-10032", "Error communicating with VDA."),
            [LaunchResult.PrepareResultFailed] = ("PRELAUNCH_ERR-10033", "Error while trying to communicate with ICA protocol stack"),
            [LaunchResult.PrepareResultOverload] = ("PRELAUNCH_ERR-10034", "Resource is already in use"),
            [LaunchResult.PrepareResultCredsNotSupported] = ("PRELAUNCH_ERR-10035", "Credentials for storefront and VDA configuration does not match"),
            [LaunchResult.ProtocolMismatch] = ("PRELAUNCH_ERR-10036", "Protocol mismatch error "),
            [LaunchResult.MaxTotalInstancesExceeded] = ("PRELAUNCH_ERR-10037", "Maximum total instances exceeded for the resource."),
            [LaunchResult.MaxPerUserInstancesExceeded] = ("PRELAUNCH_ERR-10038", "Maximum per user instances exceeded for the resource."),
            [LaunchResult.MaxPerMachineInstancesExceeded] = ("PRELAUNCH_ERR-10039", "Maximum per machine instances exceeded for the resource."),
            [LaunchResult.MaxPerEntitlementInstancesExceeded] = ("PRELAUNCH_ERR-10040", "Maximum per entitlement instances exceeded for the resource."),
            [LaunchResult.UnavailableAppProtectedDesktop] = ("PRELAUNCH_ERR-10041", "App Protection required to open resource."),
            [LaunchResult.MachinePowerOffInProgress] = ("PRELAUNCH_ERR-10042", "Machine power off is in progress."),
            [LaunchResult.NoMachineToRestart] = ("PRELAUNCH_ERR-10043", "No machine available to restart."),
            [LaunchResult.MachinePowerOffFailed] = ("PRELAUNCH_ERR-10044", "Machine power off failed."),
            [LaunchResult.ApplicationDisabled] = ("PRELAUNCH_ERR-10045", "Resource was disabled by your administrator."),
            [LaunchResult.GeneralFail] = ("PRELAUNCH_ERR-10046", "General error that cannot be further specified."),
            [LaunchResult.NoSessionToReconnect] = ("PRELAUNCH_ERR-10047", "Unable to reconnect to session."),
            [LaunchResult.SpinUpFailed] = ("PRELAUNCH_ERR-10048", "Unable to power on VDA for session launch. "),
            [LaunchResult.RequestTimeout] = ("PRELAUNCH_ERR-10050", "Request timed out while communicating with the server."),
            [LaunchResult.NetworkError] = ("PRELAUNCH_ERR-10051", "A network error occurred while communicating with the server.")
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchResultInfo"/> class with the specified <see cref="LaunchResult"/>.
        /// </summary>
        /// <param name="launchResult">The launch result.</param>
        public LaunchResultInfo(LaunchResult launchResult)
        {
            // The lookup runs in the constructor, so a constructed instance either has Code and
            // Message filled from the table or was never created because the call threw. Callers
            // such as ToDictionary rely on this and read both properties straight away without
            // checking for null.
            SetLaunchResultInfo(launchResult);
        }

        /// <summary>
        /// Gets the error code associated with the launch result.
        /// </summary>
        internal string Code { get; private set; }

        /// <summary>
        /// Gets the message associated with the launch result.
        /// </summary>
        internal string Message { get; private set; }

        /// <summary>
        /// Sets the launch result information (code and message) based on the specified <see cref="LaunchResult"/>.
        /// </summary>
        /// <param name="result">The launch result.</param>
        public void SetLaunchResultInfo(LaunchResult result)
        {
            // TryGetValue avoids a KeyNotFoundException; a miss is turned into the
            // ArgumentOutOfRangeException below instead. This method is public, so calling it
            // again on an existing instance replaces both fields and discards any error code
            // suffix added earlier.
            if (LaunchResultMap.TryGetValue(result, out var launchResultInfo))
            {
                // Code and Message are set together so they always describe the same LaunchResult;
                // for example, NetworkError gives PRELAUNCH_ERR-10051 with its network error
                // message.
                Code = launchResultInfo.Code;
                Message = launchResultInfo.Message;
            }
            else
            {
                // The exception carries the parameter name and the unmapped value. Its message
                // argument is null, so the framework's default text is used. Code and Message keep
                // whatever they held before this call.
                throw new System.ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }

        /// <summary>
        /// Sets the error code and the message.
        /// </summary>
        /// <param name="message">The message to be updated.</param>
        /// <param name="errorCode">The error code to be seperated with the message.</param>
        public void SetErrorCodeForTheMessage(string message, string errorCode)
        {
            // Replaces Message outright using the text passed in, and leaves Code as the table
            // value. Passing the current Message, as ToDictionary does, appends a suffix:
            // RequestTimeout with error code 503 gives "Request timed out while communicating with
            // the server. Error Code: 503". Calling it a second time the same way adds the suffix
            // again.
            Message = message + " Error Code: " + errorCode;
        }
    }
}
