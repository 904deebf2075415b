/*
 * Holds the strings written into analytics events as category, action and label, along with the
 * names of custom dimensions, property keys and a few property values. All are lower-case
 * snake_case text grouped by prefix. Nothing here ties an action to the category it is sent with.
 * Program finds its result by searching the event file for ACTION_CWA_FTU's value in quotes, so
 * these texts are also what anyone reading the file matches on.
 */
namespace Analytics
{
    /// <summary>
    /// Names of the analytics categories, actions, labels, custom dimensions, values and CAS
    /// properties. Every PROPERTIES_ key differs from the others and from the store keys that the
    /// CAS send paths merge with them.
    /// </summary>
    public static class CtxAnalyticsConst
    {
        /// <summary>
        /// Each value is const, so it is copied at compile time into every assembly that uses it. A
        /// changed value reaches other assemblies only when they are rebuilt, and lines already
        /// written to the event file keep the old text.
        /// </summary>
        public const string ACTION_AADSSO = "aadsso";
        public const string ACTION_ACCOUNT_MIGRATION_PAGE = "account_migration_page";
        public const string ACTION_ACCOUNT_MIGRATION_STATUS = "account_migration_status";
        /// <summary>
        /// This value equals LABEL_ACCOUNT_MIGRATION_STORE_REMOVED's, and the switched action
        /// equals its label in the same way. A text search for either value finds both action
        /// fields and label fields.
        /// </summary>
        public const string ACTION_ACCOUNT_MIGRATION_STORE_REMOVED = "account_migration_store_removed";
        public const string ACTION_ACCOUNT_MIGRATION_STORE_SWITCHED = "account_migration_store_switched";
        public const string ACTION_CLOUD_STORE = "cloud_store";
        public const string ACTION_CONFIG_FTU_EMAIL = "config_ftu_email";
        public const string ACTION_CONFIG_FTU_URL = "config_ftu_url";
        /// <summary>
        /// Program looks for this value in quotes to find the first-time-use event. It matches any
        /// field whose value is exactly cwa_ftu, not only the action field, so no label or property
        /// here may reuse this text without also matching.
        /// </summary>
        public const string ACTION_CWA_FTU = "cwa_ftu";
        /// <summary>
        /// The three cwa_rtu_ actions share a prefix with each other but differ from cwa_ftu after
        /// cwa_, so the quoted cwa_ftu search never finds them.
        /// </summary>
        public const string ACTION_CWA_RTU_LOGIN_NEEDED = "cwa_rtu_login_needed";
        public const string ACTION_CWA_RTU_LOGIN_NOT_NEEDED = "cwa_rtu_login_not_needed";
        public const string ACTION_CWA_RTU_TOKEN_REFRESH_NEEDED = "cwa_rtu_token_refresh_needed";
        public const string ACTION_GET_LOCAL_APP_COUNT = "get_local_app_count";
        public const string ACTION_GET_LOCAL_APP_WHITELIST = "get_local_app_whitelist";
        public const string ACTION_ICA_FILE_DOWNLOAD = "ica_file_download";
        public const string ACTION_LAUNCH_LOCAL_APP = "launch_local_app";
        public const string ACTION_LOGON = "logon";
        public const string ACTION_OFFLINEBANNER_REASON = "offlinebanner_reason";
        public const string ACTION_ON_PREM_STORE = "on_prem_store";
        public const string ACTION_QUICK_LAUNCH = "quick_launch";
        public const string ACTION_SAASAPPLAUNCH_FAILURE = "saasapplaunch_failure";

        /// <summary>
        /// CATEGORY_ACCOUNT_MIGRATION's value is also the start of the account_migration_ actions
        /// and labels. Only matching on the whole quoted value tells them apart.
        /// </summary>
        public const string CATEGORY_ACCOUNT = "account";
        public const string CATEGORY_ACCOUNT_MIGRATION = "account_migration";
        public const string CATEGORY_ADD_ACCOUNT = "add_account";
        public const string CATEGORY_CONNECTIONLEASE = "connectionlease";
        public const string CATEGORY_DISCOVER_LOCAL_APP = "discover_local_app";
        public const string CATEGORY_HDX_SESSION = "hdx_session";
        public const string CATEGORY_PERFORMANCE = "performance";
        public const string CATEGORY_SESSION = "session";
        public const string CATEGORY_SESSION_FAILURE = "session_failure";
        public const string CATEGORY_STORE = "store";

        /// <summary>
        /// These are dimension names. The VALUE_ constants at the end share stems with two of them,
        /// app_protection and authenticationsdk.
        /// </summary>
        public const string CUSTOM_DIMENSION_APP_CONFIG_SETTINGS_FETCHED = "app_config_settings_fetched";
        public const string CUSTOM_DIMENSION_APP_PROTECTION_ENABLED_TYPE = "app_protection_enabled_type";
        public const string CUSTOM_DIMENSION_AUTHENTICATIONSDKTYPE = "authenticationsdktype";
        public const string CUSTOM_DIMENSION_CONFIG_URL = "config_url";
        public const string CUSTOM_DIMENSION_IS_TOKENSAVING_ENABLED = "is_tokensaving_enabled";
        public const string CUSTOM_DIMENSION_WORKSPACE_URL = "workspace_url";

        public const string LABEL_ACCOUNT_MIGRATION_ACCEPTED = "account_migration_accepted";
        public const string LABEL_ACCOUNT_MIGRATION_FAILED = "account_migration_failed";
        public const string LABEL_ACCOUNT_MIGRATION_SKIPPED = "account_migration_skipped";
        public const string LABEL_ACCOUNT_MIGRATION_STORE_REMOVED = "account_migration_store_removed";
        public const string LABEL_ACCOUNT_MIGRATION_STORE_SWITCHED = "account_migration_store_switched";
        public const string LABEL_ACCOUNT_MIGRATION_SUCCEEDED = "account_migration_succeeded";
        public const string LABEL_AUTHPROMPT_CANCELLED = "authprompt_cancelled";
        public const string LABEL_AUTHPROTOCOL_ERROR = "authprotocol_error";
        public const string LABEL_SERVER_TIMEOUT = "server_timeout";
        public const string LABEL_SILENT_LAUNCH_INITIATED = "silent_launch_initiated";
        public const string LABEL_USE_WORKSPACE_OFFLINE_CLICKED = "use_workspace_offline_clicked";

        /// <summary>
        /// These are keys inside the properties object. CtxAnalytics nests them under properties,
        /// so PROPERTIES_TIME, whose value is time like the top-level key NewEvent writes, does not
        /// overwrite the event's own time.
        /// </summary>
        public const string PROPERTIES_AAD_ACCESSTOKEN_FETCHED = "aad_accesstoken_fetched";
        public const string PROPERTIES_CL_SYNC_LAST_SUCCESS = "cl_sync_last_success";
        public const string PROPERTIES_CODE = "code";
        public const string PROPERTIES_COMPONENT = "component";
        public const string PROPERTIES_DESTINATION_COMPONENT = "destination_component";
        public const string PROPERTIES_INAPP_LAUNCH = "inapp_launch";
        public const string PROPERTIES_IS_CLOUD_STORE = "is_cloud_store";
        public const string PROPERTIES_IS_CONNECTION_LEASE_FOLDER_PRESENT = "is_connection_lease_folder_present";
        public const string PROPERTIES_LAST_CLSYNC_CYCLE_COMPLETED_STATUS = "last_clsync_cycle_completed_status";
        public const string PROPERTIES_LAST_CLSYNC_TIME = "last_clsync_time";
        public const string PROPERTIES_LAST_LOGGED_OUT_TIME = "last_logged_out_time";
        public const string PROPERTIES_LAUNCH_SOURCE = "launch_source";
        public const string PROPERTIES_LAUNCH_TRIGGER = "launch_trigger";
        public const string PROPERTIES_MESSAGE = "message";
        public const string PROPERTIES_RCG_ENABLED = "rcg_enabled";
        public const string PROPERTIES_RESOURCE_ID = "resource_id";
        public const string PROPERTIES_RESOURCE_NAME = "resource_name";
        public const string PROPERTIES_SENDER_PLATFORM = "sender_platform";
        public const string PROPERTIES_SENDER_VERSION = "sender_version";
        public const string PROPERTIES_SESSION_LAUNCH = "session_launch";
        public const string PROPERTIES_SHIELD_ENABLED = "shield_enabled";
        public const string PROPERTIES_TIME = "time";
        public const string PROPERTIES_TRANSACTION_ID = "transaction_id";
        public const string PROPERTIES_TYPE = "type";
        public const string PROPERTIES_USER_ID = "user_id";
        public const string PROPERTIES_USER_SAM_ACCOUNT_NAME = "user_sam_account_name";
        public const string PROPERTIES_USER_SID = "user_sid";
        public const string PROPERTIES_USER_UPN = "user_upn";

        /// <summary>
        /// These are texts sent as values, not as keys; the four app_protection values cover
        /// neither, one or both protections.
        /// </summary>
        public const string VALUE_APP_PROTECTION_ANTI_KEY_LOGGING_ENABLED = "app_protection_anti_key_logging_enabled";
        public const string VALUE_APP_PROTECTION_ANTI_SCREEN_CAPTURE_ENABLED = "app_protection_anti_screen_capture_enabled";
        public const string VALUE_APP_PROTECTION_BOTH_ENABLED = "app_protection_both_enabled";
        public const string VALUE_APP_PROTECTION_NONE_ENABLED = "app_protection_none_enabled";
        public const string VALUE_AUTHENTICATIONSDK_FULLVERSION = "authenticationsdk_fullversion";
        public const string VALUE_AUTHENTICATIONSDK_LITEVERSION = "authenticationsdk_liteversion";
    }
}
