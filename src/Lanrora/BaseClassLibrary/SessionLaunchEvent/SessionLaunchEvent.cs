using Lanrora.Logger;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using System.Runtime.Versioning;
using System.Xml;

namespace Lanrora.BaseClassLibrary.SessionLaunchEvent
{
    /// <summary>
    /// Represents store based CAS event for session launch.
    /// These events indicate the ICA file download states,the status of the AADSSO access token fetch
    /// and other relevant information.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class SessionLaunchEvent
    {
        #region Private Variables And Constants

        private readonly ICtxAnalytics analytics;
        private readonly string configUrl;
        private readonly string serviceRecordId;
        private readonly string username;
        private readonly bool isStoreCASEnabled;

        private const string SessionLaunch = "yes";
        private const string DestinationComponent = "WSP";
        private const string LaunchComponent = "CWA_Native";

        /// <summary>
        /// Constant string path for RCG registry check
        /// </summary>
        private const string RCGRegistryKey = @"SOFTWARE\Policies\Obrotro\ICA Client\Engine\Lockdown Profiles\All Regions\Lockdown\Logon\Local Credentials";

        /// <summary>
        /// Constant string for RCG Registry value name
        /// </summary>
        private const string RCGValueName = "EnableEnhancedDomainPassthrough";
        #endregion

        /// <summary>
        /// When CAS is disabled, the constructor returns before validation, so every field stays
        /// null or default. This is safe only because every send method checks isStoreCASEnabled
        /// first and returns false.
        /// </summary>
        public SessionLaunchEvent(ICtxAnalytics analytics, string configUrl, string serviceRecordId, string username, bool isCASEnabled = true)
        {
            this.isStoreCASEnabled = isCASEnabled;

            if (!this.isStoreCASEnabled)
            {
                return;
            }

            // Validating the params
            Validator.ValidateObject(analytics, nameof(analytics));
            // These checks throw ArgumentException for null, empty or whitespace values, so when
            // CAS is on a bad store argument makes construction fail.
            Validator.ValidateString(configUrl, nameof(configUrl));
            Validator.ValidateString(serviceRecordId, nameof(serviceRecordId));
            Validator.ValidateString(username, nameof(username));
            // Session params
            this.analytics = analytics;
            this.configUrl = configUrl;
            this.serviceRecordId = serviceRecordId;
            this.username = username;
        }

        /// <summary>
        /// Sends the session launch POI state CAS event to the CAS endpoint.
        /// This event indicates the ICA file download states.
        /// </summary>
        /// <param name="sessionLaunchAnalyticsProperties">The analytics properties for the session launch.</param>
        /// <returns>
        /// Returns a boolean value indicating whether the event was successfully sent.
        /// </returns>
        public bool SendSessionLaunchPOIStatusCasEvent(SessionLaunchAnalyticsProperties sessionLaunchAnalyticsProperties)
        {
            // If Store CAS is not enabled, return as no CAS events needs to be sent for this store.
            if (!this.isStoreCASEnabled)
            {
                // This returns false for a disabled store, which the caller cannot tell apart from
                // a failed send.
                return false;
            }

            // Every failure in this block, from validation and merging through the analytics call,
            // is caught. It is logged, turned into false, and never thrown to the launch path.
            try
            {
                // Validate the parameters
                Validator.ValidateObject(sessionLaunchAnalyticsProperties, nameof(sessionLaunchAnalyticsProperties));
                // TransactionId is required, because it is what ties the events of one launch
                // attempt together.
                Validator.ValidateString(sessionLaunchAnalyticsProperties.TransactionId, nameof(sessionLaunchAnalyticsProperties.TransactionId));

                // Constructing common properties
                var eventDict = new Dictionary<string, string>()
                {
                    { CtxAnalyticsConst.PROPERTIES_LAUNCH_SOURCE, CtxAnalyticsConst.PROPERTIES_INAPP_LAUNCH },
                    { "store_id", this.serviceRecordId },
                    { "store_url", this.configUrl },
                    { "store_username", this.username },
                    { CtxAnalyticsConst.PROPERTIES_SESSION_LAUNCH, SessionLaunch },
                    { CtxAnalyticsConst.PROPERTIES_COMPONENT, LaunchComponent },
                    { CtxAnalyticsConst.PROPERTIES_DESTINATION_COMPONENT, DestinationComponent },
                    { CtxAnalyticsConst.PROPERTIES_TIME, XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc) },
                    { CtxAnalyticsConst.PROPERTIES_RCG_ENABLED, IsRcgEnabled().ToString() },
                    { CtxAnalyticsConst.PROPERTIES_IS_CLOUD_STORE, sessionLaunchAnalyticsProperties.IsCloudStore },
                    { CtxAnalyticsConst.PROPERTIES_IS_CONNECTION_LEASE_FOLDER_PRESENT, sessionLaunchAnalyticsProperties.IsConnectionLeaseFolderPresent },
                    { CtxAnalyticsConst.PROPERTIES_LAST_CLSYNC_CYCLE_COMPLETED_STATUS, sessionLaunchAnalyticsProperties.LastClSyncCycleCompletedStatus },
                    { CtxAnalyticsConst.PROPERTIES_SHIELD_ENABLED, sessionLaunchAnalyticsProperties.IsConnectionLeasingEnabled },
                    { CtxAnalyticsConst.PROPERTIES_CL_SYNC_LAST_SUCCESS, sessionLaunchAnalyticsProperties.LastCLSyncLastSuccessTime },
                    { CtxAnalyticsConst.PROPERTIES_LAST_CLSYNC_TIME, sessionLaunchAnalyticsProperties.LastClSyncStatusTime },
                    { CtxAnalyticsConst.PROPERTIES_LAST_LOGGED_OUT_TIME, sessionLaunchAnalyticsProperties.LastLogOutTime }
                };

                // Merging the eventDict with sessionLaunchProperties
                foreach (var keyValuePair in sessionLaunchAnalyticsProperties.ToDictionary())
                {
                    // Add throws ArgumentException on a duplicate key. A key returned by
                    // ToDictionary that is already in the common set aborts the send, and the
                    // catch below turns that into false.
                    eventDict.Add(keyValuePair.Key, keyValuePair.Value);
                }

                // Convert dictionary to AnalyticsProperty[] for LogEventWithProperties
                var casEventProperties = eventDict.Select(pd => new AnalyticsProperty
                {
                    propertyName = pd.Key,
                    propertyValue = pd.Value
                }).ToArray();

                // Log CAS event
                Tracer.Launch.Trace("Ica file download status event payload: " + string.Join(", ", eventDict.Select(p => $"{p.Key} : {p.Value}")));
                // Only a return value of 1 counts as success, and any other value gives false. The
                // count passed is the array length, so it stays in step with the properties array.
                bool result = analytics.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_SESSION, CtxAnalyticsConst.ACTION_ICA_FILE_DOWNLOAD,
                    string.Empty, 1, casEventProperties, casEventProperties.Length, true) == 1;

                return result;
            }
            catch (Exception ex)
            {
                // The text says "failure", but this catch also covers the success and start events
                // sent through this method.
                Tracer.Launch.Error(ex, "Error occurred while sending ica file download failure CAS event.");
                return false;
            }
        }

        /// <summary>
        /// Sends the CAS event that carries the AADSSO access token fetch status to the CAS endpoint.
        /// </summary>
        /// <param name="sessionLaunchAnalyticsProperties">The analytics properties for the session launch.</param>
        /// <param name="isAADAccessTokenFetched">The status of the AADSSO access token fetch from IdP endpoint.</param>
        /// <returns>
        /// Returns a boolean value indicating whether the event was successfully sent.
        /// </returns>
        public bool SendAADAccessTokenFetchCasEvent(SessionLaunchAnalyticsProperties sessionLaunchAnalyticsProperties, bool isAADAccessTokenFetched)
        {
            // If Store CAS is not enabled, return as no CAS events needs to be sent for this store.
            if (!this.isStoreCASEnabled)
            {
                // As with the POI event, a disabled store gives false without attempting a send.
                return false;
            }

            try
            {
                // Validate the parameters
                Validator.ValidateObject(sessionLaunchAnalyticsProperties, nameof(sessionLaunchAnalyticsProperties));
                // TransactionId links this token event to the launch events of the same attempt.
                Validator.ValidateString(sessionLaunchAnalyticsProperties.TransactionId, nameof(sessionLaunchAnalyticsProperties.TransactionId));

                // Constructing common properties
                var eventDict = new Dictionary<string, string>()
                {
                    { CtxAnalyticsConst.PROPERTIES_LAUNCH_SOURCE, CtxAnalyticsConst.PROPERTIES_INAPP_LAUNCH },
                    { "store_id", this.serviceRecordId },
                    { "store_url", this.configUrl },
                    { "store_username", this.username },
                    { CtxAnalyticsConst.PROPERTIES_TRANSACTION_ID, sessionLaunchAnalyticsProperties.TransactionId },
                    { CtxAnalyticsConst.PROPERTIES_TIME, XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc) },
                    { CtxAnalyticsConst.PROPERTIES_SENDER_VERSION, sessionLaunchAnalyticsProperties.CwaVersion },
                    { CtxAnalyticsConst.PROPERTIES_SENDER_PLATFORM, sessionLaunchAnalyticsProperties.WindowsVersion },
                    { CtxAnalyticsConst.PROPERTIES_AAD_ACCESSTOKEN_FETCHED, "failure" }
                };

                // The value starts as "failure" and is changed to "success" only when the token
                // was fetched, so the key is always present.
                if (isAADAccessTokenFetched)
                {
                    eventDict[CtxAnalyticsConst.PROPERTIES_AAD_ACCESSTOKEN_FETCHED] = "success";
                }

                // Convert dictionary to AnalyticsProperty[] for LogEventWithProperties
                var casEventProperties = eventDict.Select(pd => new AnalyticsProperty
                {
                    propertyName = pd.Key,
                    propertyValue = pd.Value
                }).ToArray();

                // Log CAS event
                Tracer.Launch.Trace("AAD Access Token event payload: " + string.Join(", ", eventDict.Select(p => $"{p.Key} : {p.Value}")));
                // This uses the same convention as the POI event: a return value of 1 means the
                // event was logged.
                bool result = analytics.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_SESSION, CtxAnalyticsConst.ACTION_AADSSO,
                    string.Empty, 1, casEventProperties, casEventProperties.Length, true) == 1;

                return result;
            }
            catch (Exception ex)
            {
                Tracer.Launch.Error(ex, "Error occurred while sending AAD AccessToken CAS event.");
                return false;
            }
        }

        /// <summary>
        /// Method to check if RCG is enabled
        /// </summary>
        /// <returns>returns true if RCG feature is enabled</returns>
        private bool IsRcgEnabled()
        {
            // This starts empty, so a missing key, a missing value or a read error all end as
            // false.
            var rcgRegistryValue = string.Empty;

            // Deliberately catching the generic exception here because
            // we don't want to terminate the session launch for any telemetry related failures
            try
            {
                // The policy key is read from HKLM. A null result means the key is absent, which
                // counts as not enabled.
                using (var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RCGRegistryKey))
                {
                    if (regKey != null)
                    {
                        // The cast assumes the value is a string. A value of another registry type
                        // throws InvalidCastException here, which is logged and treated as not
                        // enabled.
                        rcgRegistryValue = (string)regKey.GetValue(RCGValueName);
                        regKey.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Launch.Error(ex, "Error occured while reading RCG policy value from registry");
            }

            // Only the text "True", in any letter case, counts as enabled. Values such as "1" or
            // "yes" give false.
            return bool.TrueString.Equals(rcgRegistryValue, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sets the connection leasing properties for session launch analytics.
        ///
        /// This method assigns various connection leasing-related information such as cloud store status,
        /// connection lease configuration, sync status, and logout time to the provided `SessionLaunchAnalyticsProperties` object.
        ///
        /// Additionally, it extracts the LastClSyncTime from the lastClSyncTime string which is in the format
        /// &lt;timestamp&gt;;&lt;success or failure&gt;
        /// The failure / success suffix is parsed and set to the LastClSyncStatusTime property.
        /// </summary>
        /// <param name="sessionLaunchAnalyticsProperties">The session launch analytics properties to be updated.</param>
        /// <param name="isCloudStore">Indicates whether the store is a cloud store.</param>
        /// <param name="isConnectionLeasingEnabled">Indicates whether connection leasing is enabled.</param>
        /// <param name="isConnectionLeaseFolderPresent">Indicates whether the connection lease folder is present for the given store</param>
        /// <param name="lastClSyncCycleCompletedStatus">The last completed ClSyncCycle status for the store</param>
        /// <param name="lastClSyncSuccessTime">The last Success time for clSync for the store.</param>
        /// <param name="lastClSyncTime">The time of the last connection sync for the store in the format &lt;timestamp success or failure&gt;</param>
        /// <param name="lastLoggedOutTime">The time of the last logout for the store</param>
        public void SetConnectionLeasingProperties(
            SessionLaunchAnalyticsProperties sessionLaunchAnalyticsProperties,
            string isCloudStore,
            string isConnectionLeasingEnabled,
            string isConnectionLeaseFolderPresent,
            string lastClSyncCycleCompletedStatus,
            string lastClSyncSuccessTime,
            string lastClSyncTime,
            string lastLoggedOutTime)
        {
            // These three values are copied as given, null included. Only the fields below are
            // replaced with "Not Available" when empty.
            sessionLaunchAnalyticsProperties.IsCloudStore = isCloudStore;
            sessionLaunchAnalyticsProperties.IsConnectionLeasingEnabled = isConnectionLeasingEnabled;
            sessionLaunchAnalyticsProperties.IsConnectionLeaseFolderPresent = isConnectionLeaseFolderPresent;
            sessionLaunchAnalyticsProperties.LastClSyncCycleCompletedStatus = string.IsNullOrEmpty(lastClSyncCycleCompletedStatus) ? "Not Available" : lastClSyncCycleCompletedStatus;
            sessionLaunchAnalyticsProperties.LastCLSyncLastSuccessTime = string.IsNullOrEmpty(lastClSyncSuccessTime) ? "Not Available" : lastClSyncSuccessTime;
            sessionLaunchAnalyticsProperties.LastLogOutTime = string.IsNullOrEmpty(lastLoggedOutTime) ? "Not Available" : lastLoggedOutTime;

            {
                // The stored value is the part after the first ';'. For example,
                // "2024-05-01T10:00Z;success" gives "success", and anything after a second ';' is
                // ignored.
                string lastClSync = "Not Available";
                if (!string.IsNullOrEmpty(lastClSyncTime))
                {
                    try
                    {
                        string[] parts = lastClSyncTime.Split(';');
                        // A value with no ';' gives a single part. It is logged and reported as
                        // "Not Available" rather than sending the raw timestamp.
                        if (parts.Length > 1)
                        {
                            lastClSync = parts[1];
                        }
                        else
                        {
                            Tracer.Launch.Trace("SetConnectionLeasingProperties: lastClSyncTime format unexpected, expected delimiter ';'" + " - Value: " + lastClSyncTime);
                            lastClSync = "Not Available";
                        }
                    }
                    catch (Exception ex)
                    {
                        Tracer.Launch.Error(ex, "SetConnectionLeasingProperties: Error parsing lastClSyncTime: " + lastClSyncTime);
                        lastClSync = "Not Available";
                    }
                }

                sessionLaunchAnalyticsProperties.LastClSyncStatusTime = lastClSync;
            }
        }
    }
}
