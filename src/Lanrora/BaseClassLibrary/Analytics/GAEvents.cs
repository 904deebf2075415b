/*
 * Turns sign-in, account-setup, migration, offline-banner, local-app and silent-launch moments
 * into analytics events on a caller-supplied ICtxAnalytics. Each event has a category, an action,
 * a label and a value of 1. Senders that attach custom dimensions build them with
 * ConstructProperty and pass the array and its length to LogEventWithProperties. The
 * bool-returning senders report success as a nonzero return from the logging call. The local-app
 * count and whitelist events go out at most once per day each, gated by timestamps stored as
 * current-user registry values.
 */
using Analytics;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Lanrora.BaseClassLibrary.Analytics
{
    public class GAEvents
    {
        private static readonly string SSP_POLICY_KEY = @"Software\Policies\Obrotro\Lanrora";
        /// <summary>
        /// Includes the hive, because Registry.GetValue and SetValue take full key names; it holds
        /// the daily send timestamps.
        /// </summary>
        private static readonly string LANRORA_KEY = @"HKEY_CURRENT_USER\Software\Obrotro\Lanrora";
        /// <summary>
        /// One registry value name per throttled event, so the count and whitelist events keep
        /// separate daily clocks.
        /// </summary>
        private static readonly string LAST_LOCAL_APP_COUNT_SEND_TIME = "LastLocalAppCountSendTime";
        private static readonly string LAST_LOCAL_APP_WHITELIST_SEND_TIME = "LastLocalAppWhitelistSendTime";

        #region Static methods
        public enum OfflineBannerReason
        {
            Unknown,
            AuthPromptWasCancelled,
            AuthProtocolError,
            TimeoutOccured,
            UseWorkspaceOfflineClicked
        }

        /// <summary>
        /// Each known reason maps to its own label under one category and action; the logging
        /// result is discarded.
        /// </summary>
        public static void LogOfflineBannerReasonGAEvent(ICtxAnalytics instance, OfflineBannerReason reason)
        {
            switch (reason)
            {
                case OfflineBannerReason.AuthPromptWasCancelled:
                    instance.LogEvent(CtxAnalyticsConst.CATEGORY_CONNECTIONLEASE, CtxAnalyticsConst.ACTION_OFFLINEBANNER_REASON, CtxAnalyticsConst.LABEL_AUTHPROMPT_CANCELLED, 1);
                    break;
                case OfflineBannerReason.TimeoutOccured:
                    instance.LogEvent(CtxAnalyticsConst.CATEGORY_CONNECTIONLEASE, CtxAnalyticsConst.ACTION_OFFLINEBANNER_REASON, CtxAnalyticsConst.LABEL_SERVER_TIMEOUT, 1);
                    break;
                case OfflineBannerReason.AuthProtocolError:
                    instance.LogEvent(CtxAnalyticsConst.CATEGORY_CONNECTIONLEASE, CtxAnalyticsConst.ACTION_OFFLINEBANNER_REASON, CtxAnalyticsConst.LABEL_AUTHPROTOCOL_ERROR, 1);
                    break;
                case OfflineBannerReason.UseWorkspaceOfflineClicked:
                    instance.LogEvent(CtxAnalyticsConst.CATEGORY_CONNECTIONLEASE, CtxAnalyticsConst.ACTION_OFFLINEBANNER_REASON, CtxAnalyticsConst.LABEL_USE_WORKSPACE_OFFLINE_CLICKED, 1);
                    break;
                // Unknown, and any int cast to the enum outside its members, land here and log
                // nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds zero to three custom dimensions, then logs the cloud or on-premises store action
        /// with the ConfigUrl host as label.
        /// </summary>
        public static bool SendUserLoginSuccessEventsToAnalytics(ICtxAnalytics instance, StoreProperties storeProperties)
        {
            List<AnalyticsProperty> listAnalyticsProperty = new List<AnalyticsProperty>();

            if (storeProperties.AppProtectionActive)
            {
                string appPolicyValue = GetAppPGPOValue(storeProperties.AntiKeyLoggingEnabled, storeProperties.AntiScreenCaptureEnabled);
                listAnalyticsProperty.Add(ConstructProperty(CtxAnalyticsConst.CUSTOM_DIMENSION_APP_PROTECTION_ENABLED_TYPE, appPolicyValue));
            }

            if (storeProperties.IsCloudAccount)
            {
                // Both dimensions apply only to cloud accounts; an on-premises store with
                // protection off sends an empty array with count 0.
                listAnalyticsProperty.Add(ConstructProperty(CtxAnalyticsConst.CUSTOM_DIMENSION_AUTHENTICATIONSDKTYPE, storeProperties.AuthmanLiteSupported ? CtxAnalyticsConst.VALUE_AUTHENTICATIONSDK_LITEVERSION : CtxAnalyticsConst.VALUE_AUTHENTICATIONSDK_FULLVERSION));
                listAnalyticsProperty.Add(ConstructProperty(CtxAnalyticsConst.CUSTOM_DIMENSION_IS_TOKENSAVING_ENABLED, storeProperties.StoreAuthenticationTokens ? Boolean.TrueString : Boolean.FalseString));
            }

            // new Uri throws on a null, relative or malformed ConfigUrl, and the exception reaches
            // the caller; only the host is sent, without scheme, port or path.
            bool isEventLogged = (instance.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_STORE, storeProperties.IsCloudAccount ? CtxAnalyticsConst.ACTION_CLOUD_STORE : CtxAnalyticsConst.ACTION_ON_PREM_STORE, new Uri(storeProperties.ConfigUrl).Host, 1, listAnalyticsProperty.ToArray(), listAnalyticsProperty.Count, true) != 0);
            return isEventLogged;
        }

        /// <summary>
        /// Logs an account logon with an empty label, carrying store id, config URL, user name and,
        /// when known, the current gateway as named properties.
        /// </summary>
        public static bool SendUserLoginSuccessEventsToCAS(ICtxAnalytics instance, String ConfigUrl, String ServiceRecordID, String UserName)
        {
            var parameterDictionary = new Dictionary<String, String>
            {
                    { "store_id", ServiceRecordID },
                    { "store_url", ConfigUrl },
                    { "store_username", UserName }
            };

            // GetCurrentGatewayforStore fills this 260-capacity buffer; if it stays empty,
            // gatewayUrl is left out and three properties are sent.
            StringBuilder strGateWayURL = new StringBuilder(260);
            Shims.AppReceiver.GetCurrentGatewayforStore(ConfigUrl, strGateWayURL);

            if (!String.IsNullOrEmpty(strGateWayURL.ToString()))
            {
                parameterDictionary.Add("gatewayUrl", strGateWayURL.ToString());
            }

            AnalyticsProperty[] analyticsProperties = parameterDictionary.Select(pd => new AnalyticsProperty { propertyName = pd.Key, propertyValue = pd.Value }).ToArray();

            bool isEventLogged = (instance.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_ACCOUNT, CtxAnalyticsConst.ACTION_LOGON, String.Empty, 1, analyticsProperties, analyticsProperties.Length, true) != 0);

            return isEventLogged;
        }

        /// <summary>
        /// Both flags set gives the combined value, only asc the screen-capture value, only akl the
        /// key-logging value, and neither gives NONE. The caller passes AntiKeyLoggingEnabled as
        /// akl and AntiScreenCaptureEnabled as asc.
        /// </summary>
        private static string GetAppPGPOValue(bool akl, bool asc)
        {
            // The combined test must come first, or a both-set case would return a single-flag
            // value; & on two bools gives the same result as &&.
            if (asc & akl)
            {
                return CtxAnalyticsConst.VALUE_APP_PROTECTION_BOTH_ENABLED;
            }
            if (asc)
            {

                return CtxAnalyticsConst.VALUE_APP_PROTECTION_ANTI_SCREEN_CAPTURE_ENABLED;
            }

            if (akl)
            {
                return CtxAnalyticsConst.VALUE_APP_PROTECTION_ANTI_KEY_LOGGING_ENABLED;
            }

            return CtxAnalyticsConst.VALUE_APP_PROTECTION_NONE_ENABLED;
        }

        /// <summary>
        /// The action tells URL entry from email entry, and the typed address is the label;
        /// bool.ToString makes the dimension "True" or "False".
        /// </summary>
        public static bool SendAppConfigSettingsFetchedEvent(ICtxAnalytics instance, String address, bool configByUrl = true, bool isSettingsFetched = true)
        {
            string appSettingsFetched = isSettingsFetched.ToString();
            var customEventProperties = new[] { ConstructProperty(CtxAnalyticsConst.CUSTOM_DIMENSION_APP_CONFIG_SETTINGS_FETCHED, appSettingsFetched) };
            string currentAction = configByUrl ? CtxAnalyticsConst.ACTION_CONFIG_FTU_URL : CtxAnalyticsConst.ACTION_CONFIG_FTU_EMAIL;
            bool isEventLogged = (instance.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_ADD_ACCOUNT, currentAction, address, 1, customEventProperties, 1, true) != 0);

            return isEventLogged;
        }

        /// <summary>
        /// The label records accept or skip; the config URL travels as a dimension, as in the three
        /// migration senders below.
        /// </summary>
        public static bool SendAccountMigrationPageAction(ICtxAnalytics instance, bool migrationAccepted, string configUrl)
        {
            string migrationStatus = migrationAccepted ? CtxAnalyticsConst.LABEL_ACCOUNT_MIGRATION_ACCEPTED : CtxAnalyticsConst.LABEL_ACCOUNT_MIGRATION_SKIPPED;
            var customEventProperties = new[] { ConstructProperty(CtxAnalyticsConst.CUSTOM_DIMENSION_CONFIG_URL, configUrl) };
            bool isEventLogged = (instance.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_ACCOUNT_MIGRATION, CtxAnalyticsConst.ACTION_ACCOUNT_MIGRATION_PAGE, migrationStatus, 1, customEventProperties, customEventProperties.Length, true) != 0);
            return isEventLogged;
        }

        public static bool SendAccountMigrationStatus(ICtxAnalytics instance, bool isAddAccountSuccessful, string configUrl)
        {
            string migrationStatus = isAddAccountSuccessful ? CtxAnalyticsConst.LABEL_ACCOUNT_MIGRATION_SUCCEEDED : CtxAnalyticsConst.LABEL_ACCOUNT_MIGRATION_FAILED;
            var customEventProperties = new[] { ConstructProperty(CtxAnalyticsConst.CUSTOM_DIMENSION_CONFIG_URL, configUrl) };
            bool isEventLogged = (instance.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_ACCOUNT_MIGRATION, CtxAnalyticsConst.ACTION_ACCOUNT_MIGRATION_STATUS, migrationStatus, 1, customEventProperties, customEventProperties.Length, true) != 0);
            return isEventLogged;
        }

        public static bool SendAccountMigrationStoreRemovalInfo(ICtxAnalytics instance, string configUrl)
        {
            var customEventProperties = new[] { ConstructProperty(CtxAnalyticsConst.CUSTOM_DIMENSION_CONFIG_URL, configUrl) };
            bool isEventLogged = (instance.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_ACCOUNT_MIGRATION, CtxAnalyticsConst.ACTION_ACCOUNT_MIGRATION_STORE_REMOVED, CtxAnalyticsConst.LABEL_ACCOUNT_MIGRATION_STORE_REMOVED, 1, customEventProperties, customEventProperties.Length, true) != 0);
            return isEventLogged;
        }

        public static bool SendAccountMigrationSwitchStoreInfo(ICtxAnalytics instance, string configUrl)
        {
            var customEventProperties = new[] { ConstructProperty(CtxAnalyticsConst.CUSTOM_DIMENSION_CONFIG_URL, configUrl) };
            bool isEventLogged = (instance.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_ACCOUNT_MIGRATION, CtxAnalyticsConst.ACTION_ACCOUNT_MIGRATION_STORE_SWITCHED, CtxAnalyticsConst.LABEL_ACCOUNT_MIGRATION_STORE_SWITCHED, 1, customEventProperties, customEventProperties.Length, true) != 0);
            return isEventLogged;
        }

        /// <summary>
        /// Setting fields on an unassigned local compiles only because AnalyticsProperty is a value
        /// type; the caller gets a copy.
        /// </summary>
        private static AnalyticsProperty ConstructProperty(string sPropertyName, string sPropertyValue)
        {
            AnalyticsProperty property;
            property.propertyName = sPropertyName;
            property.propertyValue = sPropertyValue;
            return property;
        }
        /// <summary>
        /// Returns false when throttled, when LogEvent returns 0, or when anything in the block
        /// throws, such as a registry failure.
        /// </summary>
        public static bool SendGetLocalAppCountEvent(ICtxAnalytics instance, int count)
        {
            try
            {
                if (!IsItTimeToTriggerGaEvent(LAST_LOCAL_APP_COUNT_SEND_TIME))
                {
                    return false;
                }
                // The timestamp is written before logging, so a failed or throwing log still holds
                // the event back for a day.
                SaveGaEventSendTime(LAST_LOCAL_APP_COUNT_SEND_TIME);
                return instance.LogEvent(
                    CtxAnalyticsConst.CATEGORY_DISCOVER_LOCAL_APP,
                    CtxAnalyticsConst.ACTION_GET_LOCAL_APP_COUNT,
                    GetCountRangeDescription(count),
                    1) != 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// A missing registry key or value, or an unparsable one, counts as never sent, so the event fires.
        /// </summary>
        private static bool IsItTimeToTriggerGaEvent(string regKeyName)
        {
            DateTime prevTime;
            if (DateTime.TryParse(Microsoft.Win32.Registry.GetValue(LANRORA_KEY, regKeyName, DateTime.MinValue)?.ToString(), out prevTime))
            {
                // Days counts whole 24-hour spans: a send at 09:00 yesterday read at 08:59 today
                // gives Days 0 and waits. A stored time later than now gives negative Days and
                // also waits.
                return ((DateTime.Now - prevTime).Days > 0);
            }
            return true;
        }
        private static void SaveGaEventSendTime(string regKeyName)
        {
            Microsoft.Win32.Registry.SetValue(LANRORA_KEY, regKeyName, DateTime.Now.ToString());
        }
        /// <summary>
        /// Integer division picks the bucket. Example: 137 with interval 50 gives start 2 and
        /// "100-149". Negative counts from -49 to -1 truncate to start 0 and also read "0-49".
        /// </summary>
        private static string GetCountRangeDescription(int count, int interval = 50)
        {
            int start = count / interval;
            return $"{start * interval}-{(start + 1) * interval - 1}";
        }

        /// <summary>
        /// The label is the app count, then each file name, comma separated; an empty list sends
        /// "0,".
        /// </summary>
        public static bool SendGetLocalAppWhitelistEvent(ICtxAnalytics instance, IEnumerable<string> apps)
        {
            try
            {
                if (!IsItTimeToTriggerGaEvent(LAST_LOCAL_APP_WHITELIST_SEND_TIME))
                {
                    return false;
                }
                SaveGaEventSendTime(LAST_LOCAL_APP_WHITELIST_SEND_TIME);
                // apps is enumerated twice, by Join and then by Count, so a lazy sequence runs
                // twice.
                var appNames = apps.Select(app => GetFileNameFromPath(app));
                var whitelist = string.Join(",", appNames);
                return instance.LogEvent(
                    CtxAnalyticsConst.CATEGORY_DISCOVER_LOCAL_APP,
                    CtxAnalyticsConst.ACTION_GET_LOCAL_APP_WHITELIST,
                    $"{apps.Count()},{whitelist}",
                    1
                    ) != 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// If Path.GetFileName throws, the whole input is returned, so one bad entry does not abort
        /// the event; GetFileNameWithoutExtension below follows the same rule.
        /// </summary>
        private static string GetFileNameFromPath(string path)
        {
            try
            {
                return Path.GetFileName(path);
            }
            catch
            {
                return path;
            }
        }
        /// <summary>
        /// Not throttled: one event per launch. A path ending in editor.exe gives the label editor,
        /// and exceptions from LogEvent reach the caller.
        /// </summary>
        public static bool SendLaunchLocalAppEvent(ICtxAnalytics instance, string path)
        {
            return instance.LogEvent(
                CtxAnalyticsConst.CATEGORY_DISCOVER_LOCAL_APP,
                CtxAnalyticsConst.ACTION_LAUNCH_LOCAL_APP,
                GetFileNameWithoutExtension(path),
                1
                ) != 0;
        }
        private static string GetFileNameWithoutExtension(string path)
        {
            try
            {
                return Path.GetFileNameWithoutExtension(path);
            }
            catch
            {
                return path;
            }
        }

        public static bool SendSilentLaunchInitiationEventtoGA(ICtxAnalytics instance, string storeUrl)
        {
            var customEventProperties = new List<AnalyticsProperty>();
            customEventProperties.Add(ConstructProperty(CtxAnalyticsConst.CUSTOM_DIMENSION_CONFIG_URL, storeUrl));
            bool isEventLogged =
                (instance.LogEventWithProperties(CtxAnalyticsConst.CATEGORY_HDX_SESSION, CtxAnalyticsConst.ACTION_QUICK_LAUNCH, CtxAnalyticsConst.LABEL_SILENT_LAUNCH_INITIATED, 1, customEventProperties.ToArray(), customEventProperties.Count, true) != 0);
            return isEventLogged;
        }

        #endregion
    }
}
