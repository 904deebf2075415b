using Analytics;
using System.Collections.Generic;

namespace Lanrora.BaseClassLibrary.SessionLaunchEvent
{
    /// <summary>
    /// Represents the properties stored for session launch analytics
    /// </summary>
    public class SessionLaunchAnalyticsProperties
    {
        /// <summary>
        /// Gets or sets the transaction ID for tracking a unique user session launch attempt.
        /// </summary>
        public string TransactionId;

        /// <summary>
        /// Gets or sets the result of the launch indicating success or failure.
        /// </summary>
        public LaunchResult LaunchResult;

        /// <summary>
        /// Gets or sets the event type (connect or disconnect) associated with the session launch.
        /// </summary>
        public EventType EventType;

        /// <summary>
        /// Gets or sets the user's unique id.
        /// </summary>
        public string UserId;

        /// <summary>
        /// Gets or sets the user's security identificator.
        /// </summary>
        public string UserSID;
        /// <summary>
        /// Gets or sets the user's user principal name.
        /// </summary>
        public string UserUPN;

        /// <summary>
        /// Gets or sets the unique identifier for the resource being accessed.
        /// </summary>
        public string ResourceId;

        /// <summary>
        /// Gets or sets the name of the resource.
        /// </summary>
        public string ResourceName;

        /// <summary>
        /// Gets or sets the version of CWA from which the event is triggered.
        /// </summary>
        public string CwaVersion;

        /// <summary>
        /// Gets or sets the Windows version of the machine sending the event.
        /// </summary>
        public string WindowsVersion;

        /// <summary>
        /// Gets or sets the launch trigger indicating whether launch is from eSSO app or store page.
        /// </summary>
        public bool LaunchedFromPersistentICAHandler;

        /// <summary>
        /// These connection-lease fields default to "Not Available" so that the event always
        /// carries a value, even when SetConnectionLeasingProperties is never called. That method
        /// can still overwrite IsCloudStore, IsConnectionLeasingEnabled and
        /// IsConnectionLeaseFolderPresent with null.
        /// </summary>
        public string IsCloudStore = "Not Available";

        public string IsConnectionLeasingEnabled = "Not Available";

        public string IsConnectionLeaseFolderPresent = "Not Available";

        public string LastClSyncCycleCompletedStatus = "Not Available";

        public string LastCLSyncLastSuccessTime = "Not Available";

        public string LastClSyncStatusTime = "Not Available";

        public string LastLogOutTime = "Not Available";

        /// <summary>
        /// An empty ErrorCode means the mapped message is sent unchanged. Any non-empty value is
        /// appended to the message by ToDictionary.
        /// </summary>
        public string ErrorCode = string.Empty;

        /// <summary>
        /// Gets or sets the user's Security Account Manager (SAM) account name.
        /// </summary>
        public string UserSAMAccountName;

        /// <summary>
        /// Converts the session launch analytics properties into a dictionary format for easier processing.
        ///
        /// This method utilizes the `LaunchResultInfo` class to extract the code and message
        /// associated with the `LaunchResult`. Additionally, it sets specific properties based on their
        /// presence or absence in the object.
        /// </summary>
        ///
        /// <returns>
        /// This method returns a dictionary where the keys represent the analytics property names
        /// and the values correspond to their respective values.
        /// </returns>
        public Dictionary<string, string> ToDictionary()
        {
            // This throws ArgumentOutOfRangeException when LaunchResult has no entry in the map. A
            // field never assigned keeps the enum default, whatever value that is.
            var launchResultInfo = new LaunchResultInfo(this.LaunchResult);

            // The code is appended to the message only, and the mapped Code field stays the same.
            if (!string.IsNullOrEmpty(ErrorCode))
            {
                launchResultInfo.SetErrorCodeForTheMessage(launchResultInfo.Message, ErrorCode);
            }

            // The keys in this dictionary must not overlap with the common properties built by
            // SessionLaunchEvent, because the merge there uses Add and throws on a duplicate key.
            // Values may be null when a field was never set.
            var propertiesDict = new Dictionary<string, string>
            {
                { CtxAnalyticsConst.PROPERTIES_USER_SAM_ACCOUNT_NAME, this.UserSAMAccountName },
                { CtxAnalyticsConst.PROPERTIES_RESOURCE_ID, this.ResourceId },
                { CtxAnalyticsConst.PROPERTIES_SENDER_VERSION, this.CwaVersion },
                { CtxAnalyticsConst.PROPERTIES_SENDER_PLATFORM, this.WindowsVersion },
                { CtxAnalyticsConst.PROPERTIES_RESOURCE_NAME, this.ResourceName },
                { CtxAnalyticsConst.PROPERTIES_USER_UPN, this.UserUPN },
                { CtxAnalyticsConst.PROPERTIES_TRANSACTION_ID, this.TransactionId },
                { CtxAnalyticsConst.PROPERTIES_TYPE, EventType.ToString().ToLowerInvariant() },
                { CtxAnalyticsConst.PROPERTIES_CODE, launchResultInfo.Code },
                { CtxAnalyticsConst.PROPERTIES_MESSAGE, launchResultInfo.Message }
            };

            // The trigger is always sent: PersistentICA when the launch came from the persistent
            // ICA handler, and User otherwise.
            propertiesDict[CtxAnalyticsConst.PROPERTIES_LAUNCH_TRIGGER] = LaunchedFromPersistentICAHandler ? LaunchTrigger.PersistentICA.ToString() : LaunchTrigger.User.ToString();

            // UserId and UserSID are only added when they have visible content, so blank or
            // whitespace values are left out of the payload rather than sent empty.
            if (!string.IsNullOrWhiteSpace(UserId))
            {
                propertiesDict[CtxAnalyticsConst.PROPERTIES_USER_ID] = UserId;
            }

            if (!string.IsNullOrWhiteSpace(UserSID))
            {
                propertiesDict[CtxAnalyticsConst.PROPERTIES_USER_SID] = UserSID;
            }

            return propertiesDict;
        }

    }
}
